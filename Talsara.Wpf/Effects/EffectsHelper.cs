/*
 * Holds the simple name of the assembly containing the effects. It is read once in the static
 * constructor and used to build pack URIs for shader files.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Talsara.Wpf.Effects
{
    static class EffectsHelper
    {
        public static readonly string ContainingAssembly;

        static EffectsHelper()
        {
            ContainingAssembly = typeof(InvertColorEffect.InvertColorEffect).Assembly.GetName().Name;
        }
    }
}
