/*
 * Loads the shader bytecode by pack URI from the assembly named by
 * EffectsHelper.ContainingAssembly and feeds it the Input brush through sampler register 0.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Talsara.Wpf.Effects.InvertColorEffect
{
    /// <summary>
    /// Pixel shader that inverts the colours of the element it is applied to.
    /// </summary>
    public class InvertColorEffect : ShaderEffect
    {
        /// <summary>
        /// The last argument binds Input to sampler register s0 of the shader.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(InvertColorEffect), 0);

        public InvertColorEffect()
        {
            PixelShader = new PixelShader
            {
                UriSource = new Uri($"pack://application:,,,/{EffectsHelper.ContainingAssembly};component/Effects/InvertColorEffect/InvertColorEffect.ps", UriKind.Absolute)
            };

            // Pushes the current Input to the shader once, since no change callback has run yet.
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
    }
}
