/*
 * A pixel shader effect that loads a compiled shader from this assembly's resources. The effect
 * feeds the shader an input sampler and three constants. The static constructor registers each
 * constant dependency property against a shader register: ColorKey to register 0, Tolerance to 1
 * and ReplacementColor to 2. Input is registered as sampler 0. The instance constructor loads the
 * shader and then pushes every current value, so the shader starts with the property defaults.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Talsara.Wpf.Effects.ReplaceColorEffect
{
    public class ReplaceColorEffect : ShaderEffect
    {
        public static readonly DependencyProperty ColorKeyProperty;
        public static readonly DependencyProperty InputProperty;
        public static readonly DependencyProperty ReplacementColorProperty;
        public static readonly DependencyProperty ToleranceProperty;

        /// <summary>
        /// Computed once so that every instance builds the same resource URI.
        /// </summary>
        private static readonly string _containingAssembly;

        static ReplaceColorEffect()
        {
            // The register index given to PixelShaderConstantCallback must match the register the
            // shader reads. The default key is opaque (0,128,0), the default replacement is opaque
            // black, and the default tolerance is 0.3.
            ColorKeyProperty = DependencyProperty.Register("ColorKey", typeof(Color), typeof(ReplaceColorEffect), new UIPropertyMetadata(Color.FromArgb(255, 0, 128, 0), PixelShaderConstantCallback(0)));
            InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ReplaceColorEffect), 0);
            ReplacementColorProperty = DependencyProperty.Register("ReplacementColor", typeof(Color), typeof(ReplaceColorEffect), new UIPropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(2)));
            ToleranceProperty = DependencyProperty.Register("Tolerance", typeof(double), typeof(ReplaceColorEffect), new UIPropertyMetadata(0.3, PixelShaderConstantCallback(1)));

            _containingAssembly = typeof(ReplaceColorEffect).Assembly.GetName().Name;
        }

        public ReplaceColorEffect()
        {
            // A pack URI into this assembly; the .ps file must be compiled in as a resource at
            // exactly this path.
            var uriString = $"pack://application:,,,/{_containingAssembly};component/Effects/ReplaceColorEffect/ReplaceColorEffect.ps";
            var pixelShader = new PixelShader
            {
                UriSource = new Uri(uriString, UriKind.Absolute)
            };

            PixelShader = pixelShader;

            // The constant callbacks fire only when a value changes, so the defaults have to be
            // pushed explicitly once the shader is assigned.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(ColorKeyProperty);
            UpdateShaderValue(ToleranceProperty);
            UpdateShaderValue(ReplacementColorProperty);
        }

        public Color ColorKey
        {
            get { return ((Color)GetValue(ColorKeyProperty)); }
            set { SetValue(ColorKeyProperty, value); }
        }

        public Brush Input
        {
            get { return ((Brush)GetValue(InputProperty)); }
            set { SetValue(InputProperty, value); }
        }

        public Color ReplacementColor
        {
            get { return ((Color)GetValue(ReplacementColorProperty)); }
            set { SetValue(ReplacementColorProperty, value); }
        }

        public double Tolerance
        {
            get { return ((double)GetValue(ToleranceProperty)); }
            set { SetValue(ToleranceProperty, value); }
        }
    }
}
