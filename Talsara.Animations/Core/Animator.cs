namespace Talsara.Animations.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Animation;
    using Animations;
    using Enums;
    using Tools;

    /// <summary>
    /// This is a static facade over a single instance that is created on first use. The instance
    /// keeps per-element animation lists and completion callbacks.
    /// </summary>
    internal class Animator
    {
        #region Fields
        private const string OPACITY_ANIMATION_KEY = @"AutoOpacity";
        public static readonly TimeSpan DefaultAnimationTime = TimeSpan.FromMilliseconds(500);
        public static readonly TimeSpan DefaultApplySmoothlyDuration = TimeSpan.FromMilliseconds(200); 

        private static Animator _instance;
        /// <summary>
        /// Each element maps to its running animations and its pending callbacks. An entry is
        /// removed as soon as its list becomes empty.
        /// </summary>
        private readonly ConcurrentDictionary<FrameworkElement, AnimationState> animationCache = new ConcurrentDictionary<FrameworkElement, AnimationState>();
        /// <summary>
        /// This guards the AnimationState lists, which are not thread-safe themselves.
        /// </summary>
        private static readonly object _lockObject = new object();
        #endregion

        #region Public Properties

        private static Animator Instance
        {
            get { return _instance ?? (_instance = new Animator()); }
        }

        #endregion

        #region Methods

        #region Public methods

        /// <summary>
        /// Aborts a specified type of animations applied to given FrameworkElement.
        /// </summary>
        /// <param name="element">FrameworkElement whose animations will be aborted.</param>
        /// <param name="abortWhat">Enum flags describing what animation (or all of them) should be aborted.</param>
        public static void AbortAnimation(FrameworkElement element, AnimationType abortWhat)
        {
            // Only the element's composite animation is reached here. An opacity animation held in
            // the same cache entry is not affected by this call.
            var animation = GetCompositeAnimation(element);
            if (animation == null)
                return;

            animation.AbortAnimation(abortWhat);
        }

        internal static void Animate(FrameworkElement element, Vector? position, double? scale, double? rotation, TimeSpan duration, IEasingFunction easing)
        {
            // Invoke is synchronous. When called off the UI thread, this method returns only after
            // the animation has been set up. The StartNew* methods instead use BeginInvoke and
            // return before that.
            if (element.CheckAccess())
                AnimateInternal(element, position, scale, rotation, duration, easing);
            else
                element.Dispatcher.Invoke(() => AnimateInternal(element, position, scale, rotation, duration, easing));
        }

        /// <summary>
        /// Relatively changes position, rotation and scale values for a given FrameworkElement using Matrix math.
        /// Scale delta is a factor: XAML can only scale about the centerpoint of an object. To allow for scaling on
        /// other parts of the element (anchor points, manipulation center etc.) we need position delta as well.
        /// </summary>
        /// <param name="element">Element to be transformed.</param>
        /// <param name="positionDelta">Position delta.</param>
        /// <param name="scaleDeltaFactor">Scale factor delta.</param>
        /// <param name="rotationDeltaDegrees">Rotation delta in degrees.</param>
        /// <param name="manipulationCenterDelta">Manipulation center delta.</param>
        /// <seealso cref="StartNewTranslateAnimation(FrameworkElement,Vector,TimeSpan?,IEasingFunction)"/>
        /// <seealso cref="StartNewScaleAnimation(FrameworkElement,double,TimeSpan?,IEasingFunction)"/>
        /// <seealso cref="StartNewRotateAnimation(FrameworkElement,double,TimeSpan?,IEasingFunction)"/>
        public static void ApplyDelta(
            FrameworkElement element,
            Vector? positionDelta,
            double? scaleDeltaFactor,
            double? rotationDeltaDegrees,
            Vector? manipulationCenterDelta)
        {
            // This is all-or-nothing. Only when every supplied delta is under its minimum is the
            // call dropped, and no composite animation is created. If one delta passes, the others
            // are applied even when they are tiny. The scale factor is compared with 1 because a
            // factor of 1 means no change. For example, 1.0004 gives a difference of 0.0004, which
            // is then compared with MinimumScaleDelta.
            if ((!positionDelta.HasValue || positionDelta.Value.Length < AnimationInterface.MinimumTranslateDelta) &&
                (!scaleDeltaFactor.HasValue || Math.Abs(scaleDeltaFactor.Value - 1) < AnimationInterface.MinimumScaleDelta) &&
                (!rotationDeltaDegrees.HasValue || Math.Abs(rotationDeltaDegrees.Value) < AnimationInterface.MinimumRotateDelta))
            {
                return;
            }

            var animation = GetOrCreateCompositeAnimation(element);

            // These setters pass false, and ApplyMatrix runs once after all three. The
            // single-value setters below pass true and do not call ApplyMatrix.
            if (positionDelta.HasValue)
                animation.SetPosition(element.GetPosition() + positionDelta.Value, false);

            if (scaleDeltaFactor.HasValue)
                animation.SetScale(element.GetScale() * scaleDeltaFactor.Value, manipulationCenterDelta, false);

            if (rotationDeltaDegrees.HasValue)
                animation.SetRotation(element.GetRotation() + rotationDeltaDegrees.Value, manipulationCenterDelta, false);

            animation.ApplyMatrix();
        }

        /// <summary>
        /// Changes element's position by a given vector. Calling this method will immediately abort any
        /// translation animation currently in progress and make the element stationary at the last animation
        /// frame. If you wish to cleanly finish the animation use SetPosition or a chain of StartNewTranslateAnimation calls.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="delta"></param>
        public static void ApplyDeltaPosition(FrameworkElement element, Vector delta)
        {
            var currentPosition = element.GetPosition();
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetPosition(currentPosition + delta, true);
        }

        /// <summary>
        /// Changes element's rotation by a given number of degrees.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="degrees"></param>
        /// <param name="manipulationCenter"></param>
        public static void ApplyDeltaRotation(FrameworkElement element, double degrees, Vector? manipulationCenter)
        {
            var currentRotation = element.GetRotation();
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetRotation(currentRotation + degrees, manipulationCenter, true);
        }

        /// <summary>
        /// Changes element's scale by a given factor.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="factor"></param>
        /// <param name="manipulationCenter"></param>
        public static void ApplyDeltaScale(FrameworkElement element, double factor, Vector? manipulationCenter)
        {
            var currentScale = element.GetScale();
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetScale(currentScale * factor, manipulationCenter, true);
        }

        /// <summary>
        /// Relatively changes position, rotation and scale values for a given FrameworkElement
        /// using Matrix math smoothly by performing an animation of specified Duration.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="positionDelta"></param>
        /// <param name="scaleDeltaFactor"></param>
        /// <param name="rotationDeltaDegrees"></param>
        /// <param name="duration"></param>
        /// <param name="manipulationCenterDelta"></param>
        /// <param name="callback"></param>
        public static void ApplyDeltaSmoothly(
            FrameworkElement element,
            Vector? positionDelta,
            double? scaleDeltaFactor,
            double? rotationDeltaDegrees,
            TimeSpan? duration = null,
            Vector? manipulationCenterDelta = null,
            Action callback = null)
        {
            // The same all-or-nothing threshold applies here. When it returns early, the callback
            // is neither registered nor invoked.
            if ((!positionDelta.HasValue || positionDelta.Value.Length < AnimationInterface.MinimumTranslateDelta) &&
                (!scaleDeltaFactor.HasValue || Math.Abs(scaleDeltaFactor.Value - 1) < AnimationInterface.MinimumScaleDelta) &&
                (!rotationDeltaDegrees.HasValue || Math.Abs(rotationDeltaDegrees.Value) < AnimationInterface.MinimumRotateDelta))
            {
                return;
            }

            var animation = GetOrCreateCompositeAnimation(element);

            // The Update*Animation calls receive the deltas themselves, not absolute targets. In
            // contrast, the Set*Animation calls elsewhere take the current value and an absolute
            // destination.
            if (positionDelta.HasValue)
                animation.UpdateTranslationAnimation(positionDelta.Value, duration);

            if (scaleDeltaFactor.HasValue)
                animation.UpdateScaleAnimation(scaleDeltaFactor.Value, duration, manipulationCenterDelta);

            if (rotationDeltaDegrees.HasValue)
                animation.UpdateRotationAnimation(rotationDeltaDegrees.Value, duration, manipulationCenterDelta);

            // The callback is stored on the element's cache entry. It fires when the last
            // animation in that entry is removed, not when these particular updates finish.
            if (callback != null)
                RegisterCallback(element, callback);
        }

        /// <summary>
        /// Gets relative centerpoint to top left corner ignoring rotation.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Vector? GetCenterToTopLeftRelative(FrameworkElement element)
        {
            if (element == null)
                return null;
            // Live values from a composite animation take precedence. Otherwise the TransformInfo
            // stored on the element is used, and null is returned if neither exists.
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CenterToTopLeftRelative;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            if (state != null)
                return -state.Scale * LayoutAlgorithms.GetSize(element) / 2;
            return null;
        }

        /// <summary>
        /// Gets center position coordinates of a given FrameworkElement.
        /// </summary>
        /// <param name="element">FrameworkElement whose position coordinates are desired.</param>
        /// <returns>FrameworkElement's center position.</returns>
        public static Vector? GetPosition(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CurrentPosition;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            if (state != null)
                return state.Position;
            return null;
        }

        /// <summary>
        /// Gets element scale.
        /// </summary>
        /// <param name="element">FrameworkElement whose scale is desired.</param>
        /// <returns>FrameworkElement's scale factor.</returns>
        public static double? GetScale(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CurrentScale;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            if (state != null)
                return state.Scale;
            return null;
        }

        /// <summary>
        /// Gets the top left corner coordinates of a given FrameworkElement ignoring rotation.
        /// </summary>
        /// <param name="element">FrameworkElement whose top-left corner position coordinates are desired.</param>
        /// <returns>FrameworkElement's top-left corner position.</returns>
        public static Vector? GetTopLeftAbsolute(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CurrentTopLeftAbsolute;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            // The top-left is the center minus half the scaled size. With position (300, 200),
            // scale 2 and size (100, 40), the result is (200, 160).
            if (state != null)
                return state.Position - state.Scale * LayoutAlgorithms.GetSize(element) / 2;
            return null;
        }

        /// <summary>
        /// Gets single element rotation.
        /// </summary>
        /// <param name="element">FrameworkElement whose rotation is desired.</param>
        /// <returns>FrameworkElement's rotation in degrees.</returns>
        public static double? GetRotation(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CurrentRotation;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            if (state != null)
                return state.Rotation;
            return null;
        }

        /// <summary>
        /// Gets actual size of an element ignoring transforms.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Vector? GetRealSize(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.CurrentSize;
            var state = ThreadSafety.ThreadSafeTagGet(element);
            if (state != null)
                return state.Size;
            return null;
        }

        /// <summary>
        /// Gets current transformation values in a TranformInfo object.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TransformInfo GetTransformInfo(FrameworkElement element)
        {
            if (element == null)
                return null;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return animation.TransformInfo;
            var info = ThreadSafety.ThreadSafeTagGet(element);
            // For a non-null element this never returns null. Without an animation or stored
            // state, a default TransformInfo(null, null, 0) is returned.
            if (info == null)
                info = new TransformInfo(null, null, 0);
            return info;
        }

        /// <summary>
        /// Indicates whether a given element has some current transformation values.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool HasAnimationState(FrameworkElement element)
        {
            if (element == null)
                return false;
            var animation = GetCompositeAnimation(element);
            if (animation != null)
                return true;
            // This is also true when only a TransformInfo is stored on the element and no
            // animation exists.
            return ThreadSafety.ThreadSafeTagGet(element) != null;
        }

        /// <summary>
        /// Indicates whether a given element is currently animated.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool IsAnimating(FrameworkElement element)
        {
            if (element == null)
                return false;
            var animation = GetCompositeAnimation(element);
            if (animation == null)
                return false;
            // Only the composite animation counts. An element that is only fading reports false.
            return animation.IsAnimating;
        }

        /// <summary>
        /// Subscribes to receive a notification after a chain of animations is finished
        /// (that is, when the last frame of the last transformation animation is rendered).
        /// Multiple different callbacks are allowed, but a given callback instance is registered
        /// only once per element.
        /// </summary>
        /// <param name="element">FrameworkElement whose animation chain to monitor.</param>
        /// <param name="callback">Action to invoke when the animation chain has ended.</param>
        public static void RegisterCallback(FrameworkElement element, Action callback)
        {
            if (element == null)
                throw new ArgumentNullException(@"element");
            if (callback == null)
                return;
            // An empty entry is created if needed, so a callback can be registered before any
            // animation starts. If no animation is ever added to this entry and later removed, the
            // callback never runs.
            if (!Instance.animationCache.ContainsKey(element))
                Instance.animationCache.TryAdd(element, new AnimationState());
            var state = Instance.animationCache[element];
            // Delegates compare by target and method. Re-registering an equal delegate is
            // therefore ignored.
            if (state.Callbacks.Contains(callback))
                return;
            state.Callbacks.Add(callback);
        }

        /// <summary>
        /// Turns caching (dynamic rendering) for a given FrameworkElement on or off.
        /// </summary>
        /// <param name="element">FrameworkElement to cache or restore</param>
        /// <param name="enable">Indicates whether to enable or disable caching</param>
        public static void SetDynamicRenderAtScale(FrameworkElement element, bool enable)
        {
            // This creates and caches a composite animation for the element if none exists, even
            // though nothing is animated.
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetDynamicRenderAtScale(enable);
        }

        /// <summary>
        /// Sets cache rendering scale factor for a given FrameworkElement.
        /// </summary>
        /// <param name="element">FrameworkElement whose cache scale factor to set</param>
        /// <param name="factor">Scale factor to apply</param>
        public static void SetDynamicRenderAtScaleFactor(FrameworkElement element, double factor)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetDynamicRenderAtScaleFactor(factor);
        }

        /// <summary>
        /// Sets FrameworkElement's position.
        /// </summary>
        /// <param name="element">FrameworkElement whose position to set.</param>
        /// <param name="position">FrameworkElement's center position absolute.</param>
        public static void SetPosition(FrameworkElement element, Vector position)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetPosition(position, true);
        }

        /// <summary>
        /// Sets FrameworkElement's scale.
        /// </summary>
        /// <param name="element">FrameworkElement whose scale to set.</param>
        /// <param name="scale">FrameworkElement's scale factor</param>
        /// <param name="manipulationCenter">Manipulation center vector.</param>
        public static void SetScale(FrameworkElement element, double scale, Vector? manipulationCenter)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetScale(scale, manipulationCenter, true);
        }

        /// <summary>
        /// Sets FrameworkElement's rotation.
        /// </summary>
        /// <param name="element">FrameworkElement whose rotation to set.</param>
        /// <param name="rotation">FrameworkElement's rotation in degrees.</param>
        /// <param name="manipulationCenter">Manipulation center vector.</param>
        public static void SetRotation(FrameworkElement element, double rotation, Vector? manipulationCenter)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetRotation(rotation, manipulationCenter, true);
        }

        /// <summary>
        /// Sets clean and immediate transformation values absolute (both current and destination values).
        /// Current transformation animation values are NOT allowed to change the values set with this method.
        /// ApplyDelta calls with percentages will fail/behave strangely and it is an ERROR to do so.
        /// Instead, use TransformInfo.PositionPercentageOffset, TransformInfo.TopLeftAbsolutePercentageOffset and
        /// TransformInfo.TopLeftRelativePercentageOffset in your DraggableViewModel.
        /// Call GetTransformInfo, modify percentage values and call SetTransformInfo to apply changes.
        /// </summary>
        /// <param name="element">Element to transform.</param>
        /// <param name="info">Element's transformation information.</param>
        public static void SetTransformInfo(FrameworkElement element, TransformInfo info)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            animation.SetTransformInfo(info);
        }

        /// <summary>
        /// Interrupts any running translate animation and immediately begins a new translate animation with given destination position.
        /// Please note that although translate animation is relative to current value, to calculate destination value an absolute position is needed.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="position">Destination position absolute.</param>
        /// <param name="duration">Optional duration parameter; if this parameter equals null, TimeSpan.FromMilliseconds(500) will be used</param>
        /// <param name="easingFunction">Optonal Easing function (IEasingFunction)</param>
        public static void StartNewTranslateAnimation(FrameworkElement element, Vector position, TimeSpan? duration, IEasingFunction easingFunction = null)
        {
            // A null duration means 500 ms.
            if (duration == null)
                duration = DefaultAnimationTime;
            if (element.CheckAccess())
                StartNewTranslateAnimationInternal(element, position, duration.Value, easingFunction);
            else
                element.Dispatcher.BeginInvoke(new Action(() => StartNewTranslateAnimationInternal(element, position, duration.Value, easingFunction)));
        }

        /// <summary>
        /// Interrupts any running rotation animation and immediately begins a new rotation animation to a given rotation angle.
        /// Please note that although rotation animation is relative to current value, to calculate destination value an absolute angle is needed.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="rotation">Destination angle [0, 360).</param>
        /// <param name="duration"></param>
        /// <param name="easingFunction">Optonal Easing function (IEasingFunction)</param>
        public static void StartNewRotateAnimation(FrameworkElement element, double rotation, TimeSpan? duration, IEasingFunction easingFunction = null)
        {
            if (duration == null)
                duration = DefaultAnimationTime;
            if (element.CheckAccess())
                StartNewRotateAnimationInternal(element, rotation, duration.Value, easingFunction);
            else
                element.Dispatcher.BeginInvoke(new Action(() => StartNewRotateAnimationInternal(element, rotation, duration.Value, easingFunction)));
        }

        /// <summary>
        /// Interrupts any running scale animation and immediately begins a new scale animation to a given scale factor.
        /// Please note that although scale animation is relative to current value, to calculate destination value an absolute scale factor is needed.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="scale">Absolute scale factor.</param>
        /// <param name="duration"></param>
        /// <param name="easingFunction">Optonal Easing function (IEasingFunction)</param>
        public static void StartNewScaleAnimation(FrameworkElement element, double scale, TimeSpan? duration, IEasingFunction easingFunction = null)
        {
            if (duration == null)
                duration = DefaultAnimationTime;
            if (element.CheckAccess())
                StartNewScaleAnimationInternal(element, scale, duration.Value, easingFunction);
            else
                element.Dispatcher.BeginInvoke(new Action(() => StartNewScaleAnimationInternal(element, scale, duration.Value, easingFunction)));
        }

        /// <summary>
        /// Changes FrameworkElement's opacity property with custom easing function and duration.
        /// </summary>
        /// <param name="element">FrameworkElement whose opacity to change.</param>
        /// <param name="opacity">Desired opacity level in the range between 0 and 1. If this parameter exceeds limits,
        /// it will be clipped to range [0, 1].</param>
        /// <param name="duration">Duration of the animation; if null, the default duration is used.</param>
        /// <param name="easing">Easing function to be used for the animation.</param>
        public static void StartNewOpacityAnimation(
            FrameworkElement element, double opacity, TimeSpan? duration,
            IEasingFunction easing = null)
        {
            if (duration == null)
                duration = DefaultAnimationTime;
            if (element.CheckAccess())
                StartNewOpacityAnimationInternal(element, opacity, duration.Value, easing);
            else
                element.Dispatcher.BeginInvoke(new Action(() => StartNewOpacityAnimationInternal(element, opacity, duration.Value, easing)));
        }

        #endregion Public methods

        #region Helper Methods

        private static void AbortExistingAnimation(FrameworkElement element, string animationName)
        {
            if (element == null)
                throw new ArgumentNullException(@"element");

            // This takes the first animation in the element's list whose Name matches.
            var animation = GetAllAnimations(element).FirstOrDefault(a => a.Name == animationName);

            if (animation == null)
                return;

            // The completion callback is read before Abort and invoked after it. For the opacity
            // animation this callback removes it from the cache. Without it, the aborted animation
            // would stay in the element's list, the entry would never empty, and registered
            // element callbacks would never fire.
            var callback = animation.CompletedCallback;
            animation.Abort();

            if (callback != null)
                callback();
        }

        private static void AddAnimationToCache(FrameworkElement element, CompositionTargetRenderingAnimationBase animation)
        {
            // The dictionary is concurrent, but AnimationState is a plain List. This lock covers
            // the check-then-add and the list mutation together.
            lock (_lockObject)
            {
                if (!Instance.animationCache.ContainsKey(element))
                    Instance.animationCache.TryAdd(element, new AnimationState());
                Instance.animationCache[element].Add(animation);
            }
        }

        private static void AnimateInternal(
            FrameworkElement element, Vector? position, double? scale, double? rotation, TimeSpan duration,
            IEasingFunction easingFunction)
        {
            var animation = GetOrCreateCompositeAnimation(element);

            // These are combined with |= rather than ||, so every requested component is set up
            // even after an earlier one has already returned true.
            bool valid = false;

            if (position.HasValue)
                valid |= animation.SetTranslationAnimation(animation.CurrentPosition, position.Value, duration, easingFunction);

            if (scale.HasValue)
                valid |= animation.SetScaleAnimation(animation.CurrentScale, scale.Value, duration, easingFunction);

            if (rotation.HasValue)
                valid |= animation.SetRotationAnimation(animation.CurrentRotation, rotation.Value, duration, easingFunction);

            // If no component produced a valid animation and the composite is not running, its completion callback runs
            // at once. That removes it from the cache and may fire the element's callbacks.
            StartAnimation(valid, animation);
        }

        private static CompositeAnimation GetCompositeAnimation(FrameworkElement element)
        {
            lock (_lockObject)
            {
                if (!Instance.animationCache.ContainsKey(element))
                    return null;
                var state = Instance.animationCache[element];
                // The rule is at most one CompositeAnimation per element. A second one in the same
                // list would make SingleOrDefault throw InvalidOperationException.
                return state.OfType<CompositeAnimation>().SingleOrDefault();
            }
        }

        private static CompositeAnimation GetOrCreateCompositeAnimation(FrameworkElement element)
        {
            // Monitor locks are re-entrant. The nested locks taken in GetCompositeAnimation and
            // AddAnimationToCache on this same thread therefore do not block.
            lock (_lockObject)
            {
                var animation = GetCompositeAnimation(element);
                // A disposed composite animation is not reused. A new one is created and added to
                // the cache.
                if (animation != null && !animation.Disposed)
                    return animation;
                animation = new CompositeAnimation(element);
                // The lambda captures this exact instance, so its completion removes only itself
                // from the element's list.
                animation.CompletedCallback = () => RemoveAnimationFromCache(element, animation);
                AddAnimationToCache(element, animation);
                return animation;
            }
        }

        private static IEnumerable<CompositionTargetRenderingAnimationBase> GetAllAnimations(FrameworkElement element)
        {
            lock (_lockObject)
            {
                if (!Instance.animationCache.ContainsKey(element))
                    return new CompositionTargetRenderingAnimationBase[0];
                return Instance.animationCache[element];
            }
        }

        private static void RemoveAnimationFromCache(FrameworkElement element, CompositionTargetRenderingAnimationBase animation)
        {
            lock (_lockObject)
            {
                if (!Instance.animationCache.ContainsKey(element)) return;
                var state = Instance.animationCache[element];
                // Removal is skipped when the animation is already gone. A repeated completion
                // only re-checks whether the list is empty.
                if (state.Contains(animation))
                    state.Remove(animation);
                // The entry is taken out of the dictionary before the callbacks run, so a callback
                // that starts a new animation gets a fresh AnimationState rather than this emptied
                // one. Callbacks run inside the lock, on whichever thread finished the last
                // animation. They are cleared afterwards so each one runs at most once.
                if (!state.Any())
                {
                    AnimationState dummy;
                    Instance.animationCache.TryRemove(element, out dummy);
                    foreach (var callback in state.Callbacks)
                        callback();
                    state.Callbacks.Clear();
                }
            }
        }

        private static void StartAnimation(CompositionTargetRenderingAnimationBase animation)
        {
            if (animation == null)
                throw new ArgumentNullException(@"animation");
            // An animation that is already running is not begun a second time.
            if (!animation.IsRunning)
                animation.Begin();
        }

        private static void StartNewTranslateAnimationInternal(FrameworkElement element, Vector position, TimeSpan duration, IEasingFunction easingFunction)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            var valid = animation.SetTranslationAnimation(animation.CurrentPosition, position, duration, easingFunction);
            StartAnimation(valid, animation);
        }

        private static void StartNewRotateAnimationInternal(FrameworkElement element, double rotation, TimeSpan duration, IEasingFunction easingFunction)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            var valid = animation.SetRotationAnimation(animation.CurrentRotation, rotation, duration, easingFunction);
            StartAnimation(valid, animation);
        }

        private static void StartNewScaleAnimationInternal(FrameworkElement element, double scale, TimeSpan duration, IEasingFunction easingFunction)
        {
            var animation = GetOrCreateCompositeAnimation(element);
            var valid = animation.SetScaleAnimation(animation.CurrentScale, scale, duration, easingFunction);
            StartAnimation(valid, animation);
        }

        private static void StartNewOpacityAnimationInternal(
            FrameworkElement element, double opacity, TimeSpan duration, IEasingFunction easing)
        {
            try
            {
                if (element == null)
                    throw new ArgumentNullException(@"element");

                // Only one opacity animation per element runs at a time. Any previous one is found
                // by name, aborted and completed before the new one starts.
                AbortExistingAnimation(element, OPACITY_ANIMATION_KEY);

                // Both ends are clamped to [0, 1]. A current opacity of 1.3 starts from 1, and a
                // requested -0.2 targets 0.
                var previousOpacity = Math.Max(0, Math.Min(1, element.Opacity));
                var targetOpacity = Math.Max(0, Math.Min(1, opacity));

                // The Name is what AbortExistingAnimation matches on. It must stay equal to
                // OPACITY_ANIMATION_KEY.
                var animation = new CompositionTargetRenderingDoubleAnimation(
                    d => element.Opacity = d, previousOpacity, targetOpacity, duration, easing)
                    { Name = OPACITY_ANIMATION_KEY };

                animation.CompletedCallback = () =>
                    RemoveAnimationFromCache(element, animation);

                AddAnimationToCache(element, animation);
                StartAnimation(animation);
            }

            catch (Exception)
            {
            }
        }

        private static void StartAnimation(bool valid, CompositeAnimation animation)
        {
            if (valid)
                StartAnimation(animation);
            else if (!animation.IsRunning && animation.CompletedCallback != null)
            {
                animation.CompletedCallback();
                // The callback is cleared after use so it runs at most once for this animation.
                animation.CompletedCallback = null;
            }
        }

        #endregion Helper Methods

        #endregion Methods

        #region Nested type: AnimationState

        /// <summary>
        /// A list of the element's animations together with the callbacks to run once the list
        /// becomes empty.
        /// </summary>
        private class AnimationState : List<CompositionTargetRenderingAnimationBase>
        {
            #region Constructor

            public AnimationState()
            {
                Callbacks = new List<Action>();
            }

            #endregion

            #region Public Properties

            public List<Action> Callbacks { get; private set; }

            #endregion
        }

        #endregion Nested type: AnimationState
    }
}
