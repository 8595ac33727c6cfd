/*
 * Keeps the animation library's tuning values in static fields shared by every caller in the
 * process. Each public property reads its nullable backing field and falls back to a constant
 * until a value is assigned. After that the setter accepts only a non-null value, so the constant
 * cannot be restored. DateTimeNow gives internal code the time stamp recorded by
 * CompositionTargetRenderingCycleController.
 */
using System;
using Talsara.Animations.Animations;

namespace Talsara.Animations.Core
{
    public static class AnimationInterface
    {
        private const double DEFAULT_SMOOTH_ANIMATION_SPEED = 2000.0;
        private const double DEFAULT_MINIMUM_SCALE_DELTA = 0.001;
        private const double DEFAULT_MINIMUM_ROTATE_DELTA = 0.001;
        private const double DEFAULT_MINIMUM_TRANSLATE_DELTA = 0.001;
        private const int DEFAULT_ANIMATION_CONTROLS_ANIMATION_TIME = 150;
        /// <summary>
        /// Unlike the other constants, which are reachable only through the properties below, this
        /// one is visible across the assembly.
        /// </summary>
        internal const double NEGLIGIBLE = 1.0E-05;
        private const double DEFAULT_MAXIMUM_RENDER_AT_SCALE = 4d;
        private const double DEFAULT_MINIMUM_RENDER_AT_SCALE = 0.1;

        /// <summary>
        /// Null means the value has not been set, and the getter then returns the matching DEFAULT
        /// constant; e.g. SmoothAnimationSpeed reads 2000 until it is assigned.
        /// </summary>
        private static double? _smoothAnimationSpeed;
        private static double? _minimumScaleDelta;
        private static double? _minimumRotateDelta;
        private static double? _minimumTranslateDelta;
        private static double? _maxRenderAtScale;
        private static double? _minRenderAtScale;
        private static int? _animatingControlsAnimationTime;

        /// <summary>
        /// The getter is private, so outside code can assign a provider but cannot read it back.
        /// </summary>
        public static Func<DateTime> DateTimeNowProvider { private get; set; }

        /// <summary>
        /// Reads LastCurrentTimeLocal from CompositionTargetRenderingCycleController, so every
        /// internal caller sees the value that controller last stored.
        /// </summary>
        internal static DateTime DateTimeNow => CompositionTargetRenderingCycleController.LastCurrentTimeLocal;

        public static double SmoothAnimationSpeed
        {
            get { return _smoothAnimationSpeed ?? DEFAULT_SMOOTH_ANIMATION_SPEED; }
            set { _smoothAnimationSpeed = value; }
        }

        /// <summary>
        /// MaxRenderAtScale and MinRenderAtScale default to 4 and 0.1; the setters do not check
        /// that the minimum stays below the maximum.
        /// </summary>
        public static double MaxRenderAtScale
        {
            get { return _maxRenderAtScale ?? DEFAULT_MAXIMUM_RENDER_AT_SCALE; }
            set { _maxRenderAtScale = value; }
        }

        public static double MinRenderAtScale
        {
            get { return _minRenderAtScale ?? DEFAULT_MINIMUM_RENDER_AT_SCALE; }
            set { _minRenderAtScale = value; }
        }

        public static double MinimumScaleDelta
        {
            get { return _minimumScaleDelta ?? DEFAULT_MINIMUM_SCALE_DELTA; }
            set { _minimumScaleDelta = value; }
        }

        public static double MinimumRotateDelta
        {
            get { return _minimumRotateDelta ?? DEFAULT_MINIMUM_ROTATE_DELTA; }
            set { _minimumRotateDelta = value; }
        }

        public static double MinimumTranslateDelta
        {
            get { return _minimumTranslateDelta ?? DEFAULT_MINIMUM_TRANSLATE_DELTA; }
            set { _minimumTranslateDelta = value; }
        }

        public static int AnimatingControlsAnimationTime
        {
            get { return _animatingControlsAnimationTime ?? DEFAULT_ANIMATION_CONTROLS_ANIMATION_TIME; }
            set { _animatingControlsAnimationTime = value; }
        }
    }
}
