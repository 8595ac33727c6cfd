using Talsara.Serialization.Serializers;
using Talsara.UI.Commands;
using Talsara.Wpf.Serialization;
using Ninject.Modules;
using ISerializer = Talsara.Serialization.Base.ISerializer;

namespace Talsara.Wpf
{
    /// <summary>
    /// Module for dependency injection purposes
    /// </summary>
    public class Module : NinjectModule
    {
        /// <summary>
        /// Loads the module into the kernel.
        /// </summary>
        public override void Load()
        {
            Bind<IXamlSerializer>().To<XamlSerializer>();

            // Lets relay commands follow WPF's requery signal. Each Load call adds one more
            // subscription, which is never removed here.
            System.Windows.Input.CommandManager.RequerySuggested += RelayCommandManager.OnRequerySuggested;
        }
    }
}
