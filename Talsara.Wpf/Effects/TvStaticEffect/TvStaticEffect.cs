/*
 * A pixel shader effect with three numeric shader constants and an optional animation that
 * randomises them. Setting Animated to true starts a background task running VaryParameters, which
 * every 50 ms posts new random values to the effect's dispatcher. Setting Animated to false clears
 * the animationRunning flag that the loop polls, and cancels the current token source. The flag is
 * shared between the UI thread and the worker thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Talsara.Wpf.Effects.TvStaticEffect
{
    public class TvStaticEffect : ShaderEffect
    {
        /// <summary>
        /// Animated is not a shader constant; its change callback only starts or stops the
        /// animation loop.
        /// </summary>
        public static readonly DependencyProperty AnimatedProperty = DependencyProperty.Register("Animated", typeof(bool), typeof(TvStaticEffect), new PropertyMetadata(false, OnAnimatedChanged));
        /// <summary>
        /// Register mapping: FNintensity uses register 0, FSintensity register 1 and FScount
        /// register 2. The defaults are 0.5, 0.1 and 2048.
        /// </summary>
        public static readonly DependencyProperty FNintensityProperty = DependencyProperty.Register("FNintensity", typeof(double), typeof(TvStaticEffect), new UIPropertyMetadata(0.5d, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty FScountProperty = DependencyProperty.Register("FScount", typeof(double), typeof(TvStaticEffect), new UIPropertyMetadata(2048d, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty FSintensityProperty = DependencyProperty.Register("FSintensity", typeof(double), typeof(TvStaticEffect), new UIPropertyMetadata(0.1d, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(TvStaticEffect), 0);
        
        /// <summary>
        /// Written on the UI thread and polled by the worker loop; volatile keeps the loop from
        /// caching a stale value.
        /// </summary>
        private volatile bool animationRunning;

        /// <summary>
        /// Token source of the most recent run; a new one replaces it on each start.
        /// </summary>
        private CancellationTokenSource ts;

        public TvStaticEffect()
        {
            var pixelShader = new PixelShader
            {
                UriSource = new Uri($"pack://application:,,,/{EffectsHelper.ContainingAssembly};component/Effects/TvStaticEffect/TvStaticEffect.ps", UriKind.Absolute)
            };

            PixelShader = pixelShader;

            UpdateShaderValue(InputProperty);
            UpdateShaderValue(FNintensityProperty);
            UpdateShaderValue(FSintensityProperty);
            UpdateShaderValue(FScountProperty);
        }

        public bool Animated
        {
            get { return (bool)GetValue(AnimatedProperty); }
            set { SetValue(AnimatedProperty, value); }
        }

        public double FNintensity
        {
            get { return (double)GetValue(FNintensityProperty); }
            set { SetValue(FNintensityProperty, value); }
        }

        public double FScount
        {
            get { return (double)GetValue(FScountProperty); }
            set { SetValue(FScountProperty, value); }
        }

        public double FSintensity
        {
            get { return (double)GetValue(FSintensityProperty); }
            set { SetValue(FSintensityProperty, value); }
        }

        public Brush Input
        {
            get { return ((Brush)GetValue(InputProperty)); }
            set { SetValue(InputProperty, value); }
        }

        private static void OnAnimatedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var effect = dependencyObject as TvStaticEffect;
            if (effect == null)
            {
                return;
            }

            bool newValue = (bool)args.NewValue;

            // The flag check stops a second loop from starting while one is already running.
            if (newValue && !effect.animationRunning)
            {
                effect.animationRunning = true;
                var localTokenSource = effect.ts = new CancellationTokenSource();
                var localToken = effect.ts.Token;

                // The token only stops the task if it is cancelled before the task starts; once
                // running, the loop ends when animationRunning turns false.
                Task.Factory.StartNew(() => effect.VaryParameters(localTokenSource.Token), localToken);
            }
            else if (!newValue && effect.animationRunning)
            {
                effect.animationRunning = false;
                effect.ts?.Cancel();
            }
        }

        // Randomly varies the intensities and variation counts within a set range.
        private void VaryParameters(CancellationToken ct)
        {
            Random r = new Random();

            while (animationRunning)
            {
                // One update roughly every 50 ms, about 20 per second. An update already posted,
                // or one last iteration, can still apply after Animated turns false.
                Thread.Sleep(50);
                // Dependency properties must be set on the effect's own thread, so the new values
                // are posted there asynchronously. FScount becomes an integer from 256 to 4095.
                // Each intensity is NextDouble()*0.5+0.8, which falls in [0.8, 1.3).
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    FScount = r.Next(256, 4096);
                    FNintensity = r.NextDouble() * 0.5 + 0.8;
                    FSintensity = r.NextDouble() * 0.5 + 0.8;
                }));
            }
        }
    }
}
