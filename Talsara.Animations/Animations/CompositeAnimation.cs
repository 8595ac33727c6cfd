/*
 * Moves, scales and rotates one WPF element by driving a translate, a scale and a rotate transform
 * held in one TransformGroup, and writes their combined matrix to the element's RenderTransform.
 * Position, scale and rotation live in a TransformInfo kept in the element's Tag, so later
 * instances on the same element start from the last state. Each kind of motion is either set at
 * once or handed to a sub-animation whose per-frame value goes back through the matching property
 * setter. PerformNextOnTarget advances all running sub-animations and copies the group's matrix to
 * the element. When the last sub-animation finishes or is aborted, the matrix is applied once more
 * and CompletedCallback fires.
 */
#region Using

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Talsara.Animations.Core;
using Talsara.Animations.Enums;
using Talsara.Animations.Tools;

#endregion

namespace Talsara.Animations.Animations
{
    internal class CompositeAnimation : CompositionTargetRenderingAnimationBase
    {
        #region Fields
        /// <summary>
        /// Incremented once per constructed instance; the value taken becomes that instance's id.
        /// </summary>
        private static int _animationCounter;
        #endregion

        #region StaticMethods

        /// <summary>
        /// Picks a translation duration that grows with the square root of the distance, with a
        /// floor of two last-frame times. For a length of 100 this gives 10 * 8 = 80 ms; for a
        /// length of 4 it gives 16 ms, so the floor (for example 33.4 ms at 16.7 ms frames) is
        /// used.
        /// </summary>
        private static TimeSpan GetDurationFromDelta(Vector delta)
        {
            var lenght = delta.Length;
            return TimeSpan.FromMilliseconds(
                Math.Max(Math.Sqrt(lenght) * 8, CompositionTargetRenderingCycleController.LastFrameTime.TotalMilliseconds * 2));
        }

        /// <summary>
        /// Returns how far the element centre must move so that the point rotationCenter, given
        /// relative to it, stays fixed while the element turns by angle; the caller adds this
        /// delta to the position.
        /// </summary>
        private static Vector GetPositionDeltaFromRotation(double angle, Vector rotationCenter)
        {
            //Rotate by angle on origin (0, 0)
            var transform = new RotateTransform(angle);
            // The matrix has no translation part, so this rotates the vector about the origin. For
            // example, a 90 degree turn maps (10, 0) to (0, 10), and the returned delta is (10,
            // -10).
            var center = transform.Value.Transform(rotationCenter);
            //Get difference between rotation center and real rotation center
            return rotationCenter - center;
        }

        #endregion

        #region Fields


        /// <summary>
        /// Taken from the static counter and used in ToString and in the TransformInfo created for
        /// an element without one.
        /// </summary>
        private readonly int id;
        private FrameworkElement element;
        /// <summary>
        /// Non-null while a storyboard started by Begin has not completed, which makes repeated
        /// Begin calls do nothing. It is held weakly, so this instance does not keep the storyboard
        /// alive.
        /// </summary>
        private WeakReference<CompositionTargetRenderingStoryboard> storyboard;

        #region Matrix

        /// <summary>
        /// Child order is translate, then scale, then rotate; its Value is the matrix written to
        /// the element.
        /// </summary>
        private TransformGroup transformGroup;

        #endregion

        #region Current state

        /// <summary>
        /// Each of the three sub-animation fields is null when that kind of motion is idle;
        /// IsAnimating and the completion check rely on this.
        /// </summary>
        private CompositionTargetRenderingVectorAnimation animationTranslation;

        private CompositionTargetRenderingDoubleAnimation animationRotate;

        private CompositionTargetRenderingDoubleAnimation animationScale;
        /// <summary>
        /// Pivot offset relative to the current position. While it is set, the scale and rotation
        /// setters shift the position so that this point stays still. It is cleared once no scale
        /// or rotation animation remains.
        /// </summary>
        private Vector? transformOriginDelta;

        private TranslateTransform translateTransform;
        private ScaleTransform scaleTransform;
        private RotateTransform rotateTransform;
        
        /// <summary>
        /// The same object the element's Tag holds, so every change made here is visible to later
        /// animations on that element.
        /// </summary>
        private readonly TransformInfo currentState;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null element.
        /// </summary>
        public CompositeAnimation(FrameworkElement element)
        {
            if(element == null) throw new ArgumentNullException("element");
            this.element = element;
            id = _animationCounter++;
            transformGroup = new TransformGroup();

            translateTransform = new TranslateTransform();
            scaleTransform = new ScaleTransform();
            rotateTransform = new RotateTransform();
            // Order matters: scaling and rotation are applied after the translation, around the
            // translated point set in CurrentPosition.
            transformGroup.Children.Add(translateTransform);
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(rotateTransform);

            currentState = ThreadSafety.ThreadSafeTagGet(element);
            currentState = element.Tag as TransformInfo;
            
            // An element without stored state gets a centred render origin and a new TransformInfo
            // in its Tag.
            if (currentState == null)
            {
                this.element.RenderTransformOrigin = new Point(0.5, 0.5);
                element.Tag = currentState = new TransformInfo(id, null, null, 0d);
            }

            // Runs the stored values through the setters so that the newly created transforms
            // match the stored state.
            CurrentPosition = currentState.Position;
            CurrentScale = currentState.Scale;
            CurrentRotation = currentState.Rotation;

            currentState.EnableDynamicRenderAtScale = currentState.EnableDynamicRenderAtScale;
            currentState.DynamicRenderAtScaleFactor = currentState.DynamicRenderAtScaleFactor;
            
            // StartAt is set to the construction time.
            StartAt = AnimationInterface.DateTimeNow;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Centre position of the element. The setter stores the value and moves the translate
        /// transform so that the element's centre lands on it.
        /// </summary>
        public Vector CurrentPosition
        {
            get { return currentState.Position; }
            private set
            {
                if (Disposed)
                    throw new ObjectDisposedException("The animation was already disposed!");
                currentState.Position = value;


                // The translation is the top-left offset. For a 200x100 element at position (100,
                // 50) it is (0, 0).
                var delta = value - OriginalSize/2;

                translateTransform.X = delta.X;
                translateTransform.Y = delta.Y;


                //Set translation to values which are apart of the remaining matrix.
                rotateTransform.CenterX = scaleTransform.CenterX = delta.X;
                rotateTransform.CenterY = scaleTransform.CenterY = delta.Y;
            }
        }

        

        /// <summary>
        /// Top-left corner of the scaled element: the position minus half of the current scaled
        /// size.
        /// </summary>
        public Vector CurrentTopLeftAbsolute
        {
            get
            {
                return CurrentPosition - CurrentSize / 2;
            }
        }

        /// <summary>
        /// Every frame of a rotation animation also passes through this setter, so the pivot
        /// correction is applied step by step.
        /// </summary>
        public double CurrentRotation
        {
            get { return currentState.Rotation; }
            private set
            {
                if (Disposed)
                    throw new ObjectDisposedException("The animation was already disposed!");

                // ReSharper disable once PossibleInvalidOperationException
                if (transformOriginDelta.HasValue)
                {
                    // Uses the change from the old to the new angle, not the absolute angle. This
                    // is why the position update must come before the rotation is stored.
                    var delta = GetPositionDeltaFromRotation(value - CurrentRotation, transformOriginDelta.Value);
                    if (animationTranslation != null)
                    {
                        // A running translation is shifted by the same delta, so its next frame
                        // does not undo the pivot correction.
                        animationTranslation.From += delta;
                        animationTranslation.To += delta;
                    }
                    // This goes through the CurrentPosition setter, which also moves the translate
                    // transform and the transform centres.
                    CurrentPosition = CurrentPosition + delta;
                }
                currentState.Rotation = value;
                rotateTransform.Angle = value;
            }
        }

        /// <summary>
        /// Like the rotation setter, this corrects the position for the pivot before storing the
        /// new scale.
        /// </summary>
        public double CurrentScale
        {
            get { return currentState.Scale; }
            private set
            {
                if (Disposed)
                    throw new ObjectDisposedException("The animation was already disposed!");

                // ReSharper disable once PossibleInvalidOperationException
                if (transformOriginDelta.HasValue)
                {
                    // The ratio of the new scale to the old one. For a pivot offset of (20, 0) and
                    // a change from 1 to 2, the ratio is 2 and the delta is (20, 0) * (1 - 2) =
                    // (-20, 0).
                    var deltaScale = value / CurrentScale;
                    var delta = transformOriginDelta.Value * (1 - deltaScale);
                    if (animationTranslation != null)
                    {
                        animationTranslation.From += delta;
                        animationTranslation.To += delta;
                    }
                    CurrentPosition = CurrentPosition + delta;
                }
                
                currentState.Scale = value;
                scaleTransform.ScaleX = scaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Unscaled size multiplied by the current scale.
        /// </summary>
        internal Vector CurrentSize
        {
            get
            {
                return OriginalSize*CurrentScale;
            }
        }


        /// <summary>
        /// Offset from the centre to the scaled top-left corner.
        /// </summary>
        internal Vector CenterToTopLeftRelative
        {
            get { return -CurrentSize / 2; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True while any of the three sub-animation fields is set.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                return animationTranslation != null
                    || animationScale != null
                    || animationRotate != null;
            }
        }


        /// <summary>
        /// Uses ActualWidth and ActualHeight unless they are within NEGLIGIBLE of zero, as before
        /// layout has run. In that case it falls back to Width and Height.
        /// </summary>
        private Vector OriginalSize
        {
            get { return new Vector(Math.Abs(element.ActualWidth) > AnimationInterface.NEGLIGIBLE ? element.ActualWidth : element.Width, Math.Abs(element.ActualHeight) > AnimationInterface.NEGLIGIBLE ? element.ActualHeight : element.Height); }
        }

        /// <summary>
        /// Returns currentState.Clone() instead of the shared instance.
        /// </summary>
        internal TransformInfo TransformInfo
        {
            get
            {
                return currentState.Clone();
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Each kind is aborted when its own flag or the All flag is present in abortWhat.
        /// </summary>
        public void AbortAnimation(AnimationType abortWhat)
        {
            if (abortWhat.HasFlag(AnimationType.Translation) || abortWhat.HasFlag(AnimationType.All))
                AbortAnimationTranslation();
            if (abortWhat.HasFlag(AnimationType.Scale) || abortWhat.HasFlag(AnimationType.All))
                AbortAnimationScale();
            if (abortWhat.HasFlag(AnimationType.Rotation) || abortWhat.HasFlag(AnimationType.All))
                AbortAnimationRotation();
        }


        /// <summary>
        /// Starts one storyboard that drives this composite each frame. The sub-animations are not
        /// started on their own; ApplyAnimations steps them.
        /// </summary>
        public override void Begin()
        {
            if (Disposed)
                throw new ObjectDisposedException("The animation was already disposed!");

            //Check if there is already a storyboard
            if (storyboard != null)
                return; //Yes, do nothing. It should be already running

            //Create one
            var newStoryboard = new CompositionTargetRenderingStoryboard();
            // Set before the storyboard begins, so a Begin call made during startup returns early.
            storyboard = new WeakReference<CompositionTargetRenderingStoryboard>(newStoryboard);
            newStoryboard.AddAnimation(this);

            // Reads CompletedCallback when the storyboard completes, not now. It clears storyboard
            // so that a later Begin creates a new one.
            var iOnCompleted = new Action(() =>
                                          {
                                              if (CompletedCallback != null) CompletedCallback();
                                              storyboard = null;
                                          });
            newStoryboard.Begin(AnimationInterface.DateTimeNow, iOnCompleted);
        }

        /// <summary>
        /// Called each frame by the storyboard. It returns without work when the element was
        /// released.
        /// </summary>
        public override void PerformNextOnTarget(DateTime oRenderingTime)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            if (element == null)
                return;

            var newMatrix = ApplyAnimations(oRenderingTime);
            if(newMatrix == null) return;

            // Reuses an existing unfrozen MatrixTransform instead of allocating a new one each
            // frame. A frozen transform cannot be changed, so it is replaced.
            var m = element.RenderTransform as MatrixTransform;
            if(m != null && !m.IsFrozen)
            {
                m.Matrix = newMatrix.Value;
            }
            else
            {
                element.RenderTransform = new MatrixTransform(newMatrix.Value);
            }

            
        }

        /// <summary>
        /// Acts only when the flag changes. When enabled, the bitmap cache scale is refreshed right
        /// away.
        /// </summary>
        internal void SetDynamicRenderAtScale(bool enable)
        {
            if(currentState.EnableDynamicRenderAtScale == enable) return;

            currentState.EnableDynamicRenderAtScale = enable;
            CheckDynamicRenderAtScale();
        }

        internal void SetDynamicRenderAtScaleFactor(double factor)
        {
            // Changes smaller than 1e-05 are ignored and leave the cache untouched.
            if(Math.Abs(currentState.DynamicRenderAtScaleFactor - factor) < 1e-05) return;
            currentState.DynamicRenderAtScaleFactor = factor;
            CheckDynamicRenderAtScale();
        }

        /// <summary>
        /// Jumps straight to the given position. Any running translation is aborted first, so its
        /// next frame does not overwrite the jump.
        /// </summary>
        public void SetPosition(Vector vector, bool applyMatrix = true)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");
            if (CurrentPosition == vector)
                return;

            AbortAnimationTranslation();

            CurrentPosition = vector;
            if(applyMatrix) ApplyMatrix();
        }

        /// <summary>
        /// Applies a rotation at once. When manipulationCenter is given, it serves as the pivot
        /// offset for this one setter call only.
        /// </summary>
        public void SetRotation(double newRotation, Vector? manipulationCenter, bool applyMatrix = true)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            if (Math.Abs(CurrentRotation - newRotation) < AnimationInterface.NEGLIGIBLE)
                return;


            AbortAnimationRotation();
            if (manipulationCenter != null)
                transformOriginDelta = manipulationCenter;
            CurrentRotation = newRotation;
            // Cleared right after the setter, so later frames of other animations do not keep
            // correcting around this pivot.
            transformOriginDelta = null;
            if (applyMatrix) ApplyMatrix();
        }

        /// <summary>
        /// Returns false when nothing would change: either the running animation already has the
        /// same From and To, or no animation runs and the rotation is already at the target. It
        /// does not call Begin.
        /// </summary>
        public bool SetRotationAnimation(double from, double to, TimeSpan duration, IEasingFunction easingFunction = null)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            // Retargeting a running animation restarts its clock at the current time with the new
            // values.
            if (animationRotate != null)
            {
                if(Math.Abs(animationRotate.From - from) < AnimationInterface.NEGLIGIBLE && Math.Abs(animationRotate.To - to) < AnimationInterface.NEGLIGIBLE)
                    return false;
                animationRotate.From = from;
                animationRotate.To = to;
                animationRotate.StartAt = AnimationInterface.DateTimeNow;
                animationRotate.Duration = duration;
                animationRotate.EasingFunction = easingFunction;
            }
            else
            {
                if (Math.Abs(CurrentRotation - to) < AnimationInterface.NEGLIGIBLE)
                    return false;
                // Each frame's value goes through the CurrentRotation setter, so pivot correction
                // and the rotate transform stay in step.
                animationRotate = new CompositionTargetRenderingDoubleAnimation((v => CurrentRotation = v),
                                                                                  AnimationInterface.DateTimeNow, from, to, duration, easingFunction)
                {
                    CompletedCallback = () =>
                                        {
                                            // Snaps to the exact target. The field is cleared
                                            // before the completion check, so that check sees this
                                            // animation as finished; the old instance is disposed
                                            // last.
                                            CurrentRotation = animationRotate.To;
                                            var oldAnimation = animationRotate;
                                            animationRotate = null;
                                            CheckIfAnimationIsComplete();
                                            oldAnimation.Dispose();
                                        }
                };
            }
            return true;
        }

        /// <summary>
        /// Applies a scale at once. A given manipulationCenter acts as the pivot for this single
        /// change, as in SetRotation.
        /// </summary>
        public void SetScale(double newScale, Vector? manipulationCenter, bool applyMatrix = true)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            if (Math.Abs(CurrentScale - newScale) < AnimationInterface.NEGLIGIBLE)
                return;

            AbortAnimationScale();
            if (manipulationCenter != null)
                transformOriginDelta = manipulationCenter;
            CurrentScale = newScale;
            transformOriginDelta = null;
            if (applyMatrix) ApplyMatrix();
        }

        /// <summary>
        /// Follows the same rules as SetRotationAnimation, but for the scale value.
        /// </summary>
        public bool SetScaleAnimation(double from, double to, TimeSpan duration, IEasingFunction easingFunction = null)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            if (animationScale != null)
            {
                if (Math.Abs(animationScale.From - from) < AnimationInterface.NEGLIGIBLE && Math.Abs(animationScale.To - to) < AnimationInterface.NEGLIGIBLE)
                    return false;
                animationScale.From = from;
                animationScale.To = to;
                animationScale.StartAt = AnimationInterface.DateTimeNow;
                animationScale.Duration = duration;
                animationScale.EasingFunction = easingFunction;
            }
            else
            {
                if (Math.Abs(CurrentScale - to) < AnimationInterface.NEGLIGIBLE)
                    return false;
                animationScale = new CompositionTargetRenderingDoubleAnimation((v => CurrentScale = v),
                                                                                  AnimationInterface.DateTimeNow, from, to, duration, easingFunction)
                {
                    CompletedCallback = () =>
                                        {
                                            CurrentScale = animationScale.To;
                                            var oldAnimation = animationScale;
                                            animationScale = null;
                                            // After the final scale is known, the bitmap cache
                                            // scale is refreshed when dynamic render scaling is
                                            // enabled.
                                            CheckDynamicRenderAtScale();
                                            CheckIfAnimationIsComplete();
                                            oldAnimation.Dispose();
                                        }
                };
            }
            return true;
        }

        /// <summary>
        /// Follows the same rules as SetRotationAnimation. Endpoints count as equal when they are
        /// within NEGLIGIBLE distance.
        /// </summary>
        public bool SetTranslationAnimation(Vector from, Vector to, TimeSpan duration, IEasingFunction easingFunction = null)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            if (animationTranslation != null)
            {
                // Returns false only when both From and To match the running animation. If only
                // one of them differs, the animation is retargeted.
                var distanceFrom = animationTranslation.From - from;
                if (distanceFrom.Length < AnimationInterface.NEGLIGIBLE)
                {
                    var distanceTo = animationTranslation.To - to;
                    if (distanceTo.Length < AnimationInterface.NEGLIGIBLE)
                    {
                        return false;
                    }
                }
                animationTranslation.From = from;
                animationTranslation.To = to;
                animationTranslation.StartAt = AnimationInterface.DateTimeNow;
                animationTranslation.Duration = duration;
                animationTranslation.EasingFunction = easingFunction;
            }
            else
            {
                // With no animation running, a request whose target is the current position is
                // ignored.
                if ((CurrentPosition - to).Length < AnimationInterface.NEGLIGIBLE)
                    return false;
                animationTranslation = new CompositionTargetRenderingVectorAnimation((v => CurrentPosition = v), 
                    AnimationInterface.DateTimeNow, from, to, duration, easingFunction)
                 {
                     CompletedCallback = () =>
                                         {
                                             CurrentPosition = animationTranslation.To;
                                             var oldAnimation = animationTranslation;
                                             animationTranslation = null;
                                             CheckIfAnimationIsComplete();
                                             oldAnimation.Dispose();
                                         }
                 };
            }
            return true;
        }

        /// <summary>
        /// Replaces the whole state at once. All sub-animations are aborted first, so none of them
        /// overwrites the new values on the next frame.
        /// </summary>
        public void SetTransformInfo(TransformInfo info)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");
            if (info == null) throw new ArgumentNullException("info");

            AbortAnimationTranslation();
            AbortAnimationRotation();
            AbortAnimationScale();
            // Position is set first. The scale and rotation setters then apply their pivot
            // correction to it while transformOriginDelta is set.
            CurrentPosition = info.Position;
            CurrentScale = info.Scale;
            CurrentRotation = info.Rotation;

            ApplyMatrix();
            // Marks the composite as ended and fires CompletedCallback, even when no animation was
            // running.
            CheckIfAnimationIsComplete();
        }

        /// <summary>
        /// Shows the From=&gt;To range for running motions and the current value otherwise. Plain
        /// numbers use the invariant culture.
        /// </summary>
        public override string ToString()
        {
            var sTranslation = animationTranslation == null ? CurrentPosition.ToString(CultureInfo.InvariantCulture) : string.Format("{0}=>{1}", animationTranslation.From, animationTranslation.To);
            var sScale = animationScale == null ? CurrentScale.ToString(CultureInfo.InvariantCulture) : string.Format("{0}=>{1}", animationScale.From, animationScale.To);
            var sRotation = animationRotate == null ? CurrentRotation.ToString(CultureInfo.InvariantCulture) : string.Format("{0}=>{1}", animationRotate.From, animationRotate.To);

            return string.Format("CompoAnim {0} on {1} P[{2}], S[{3}], R[{4}]", id, element, sTranslation, sScale,
                                 sRotation);
        }

        /// <summary>
        /// Allows to update the rotation animation while the animation is running, but keep it smooth.
        /// </summary>
        /// <param name="delta">Delta by which the rotation should be moved.</param>
        /// <param name="duration">Optional duration, if not specified, duration is calculated as needed.</param>
        public void UpdateRotationAnimation(double delta, TimeSpan? duration = null, Vector? manipulationCenterDelta = null)
        {
            // When a rotation is running, it is retargeted from where it is now instead of being
            // restarted. This keeps repeated small updates, as from manipulation input, smooth.
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            // The pivot offset applies to every following frame until no scale or rotation
            // animation remains.
            if (Math.Abs(delta) < AnimationInterface.NEGLIGIBLE) return;
            transformOriginDelta = manipulationCenterDelta;

            if (animationRotate != null)
            {
                // From becomes the current value so that the motion continues without a jump. The
                // target grows by delta on top of the old target. For example, a target of 90
                // updated with a delta of 30 becomes 120.
                animationRotate.From = CurrentRotation;
                animationRotate.To += delta;
                animationRotate.Duration = duration ?? Animator.DefaultApplySmoothlyDuration;
                // Starting one frame in the past makes the very next frame advance already.
                animationRotate.StartAt = CompositionTargetRenderingCycleController.TimeOneFramePast;
            }
            else
            {
                // Begin does nothing when a storyboard from this instance is still running.
                SetRotationAnimation(CurrentRotation, CurrentRotation + delta, duration ?? Animator.DefaultApplySmoothlyDuration);
                Begin();
            }
            
        }

        /// <summary>
        /// Allows to update the scale animation while the animation is running, but keep it smooth.
        /// </summary>
        /// <param name="delta">Delta by which the scale should be modified.</param>
        /// <param name="duration">Optional duration, if not specified, duration is calculated as needed.</param>
        public void UpdateScaleAnimation(double delta, TimeSpan? duration = null, Vector? manipulationCenterDelta = null)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");
            // Here delta is a factor, not an offset: 1 means no change, and the target is
            // multiplied. For example, a target of 2 updated with 1.5 becomes 3.
            if (Math.Abs(delta - 1) < AnimationInterface.NEGLIGIBLE)
                return;
            transformOriginDelta = manipulationCenterDelta;
            
            if (animationScale != null)
            {
                animationScale.From = CurrentScale;
                animationScale.To = animationScale.To*delta;
                animationScale.Duration = duration ?? Animator.DefaultApplySmoothlyDuration;
                animationScale.StartAt = CompositionTargetRenderingCycleController.TimeOneFramePast;
            }
            else
            {
                // With no scale animation running, this animates from the current scale to the
                // current scale times the factor.
                SetScaleAnimation(CurrentScale, CurrentScale*delta, duration ?? Animator.DefaultApplySmoothlyDuration);
                Begin();
            }
        }

        /// <summary>
        /// Allows to update translation animation while the animation is running, but keep it smooth.
        /// </summary>
        /// <param name="delta">Delta by which the translation should be modified.</param>
        /// <param name="duration">Optional duration, if not specified, duration is calculated as needed.</param>
        public void UpdateTranslationAnimation(Vector delta, TimeSpan? duration = null)
        {
            if (Disposed) throw new ObjectDisposedException("The animation was already disposed!");

            // A delta within NEGLIGIBLE on both axes is ignored.
            if (Math.Abs(delta.X) < AnimationInterface.NEGLIGIBLE && Math.Abs(delta.Y) < AnimationInterface.NEGLIGIBLE) return;

            if (animationTranslation != null)
            {
                animationTranslation.From = CurrentPosition;
                animationTranslation.To += delta;
                // Without a given duration, the duration is derived from the remaining distance
                // between the current position and the new target.
                if(duration == null)
                    duration = GetDurationFromDelta(animationTranslation.To - animationTranslation.From);
                animationTranslation.Duration = duration.Value;
                animationTranslation.StartAt = CompositionTargetRenderingCycleController.TimeOneFramePast;
            }
            else
            {
                // For a new animation, the duration is derived from the delta itself.
                SetTranslationAnimation(CurrentPosition, CurrentPosition + delta, duration ?? GetDurationFromDelta(delta));
                Begin();
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// The field is cleared before Abort and Dispose, so the completion check and any callback
        /// see no translation running. The same pattern is used for rotation and scale.
        /// </summary>
        private void AbortAnimationTranslation()
        {
            if (animationTranslation == null) return;
            var a = animationTranslation;
            animationTranslation = null;
            a.Abort();
            a.Dispose();
            CheckIfAnimationIsComplete();
        }

        private void AbortAnimationRotation()
        {
            if (animationRotate == null) return;
            var a = animationRotate;
            animationRotate = null;
            a.Abort();
            a.Dispose();
            CheckIfAnimationIsComplete();
        }

        /// <summary>
        /// Also refreshes the bitmap cache scale for the scale left in place by the abort.
        /// </summary>
        private void AbortAnimationScale()
        {
            if (animationScale == null) return;
            var a = animationScale;
            animationScale = null;
            a.Abort();
            a.Dispose();
            CheckIfAnimationIsComplete();
            CheckDynamicRenderAtScale();
        }

        #region Matrix Stuff
        /// <summary>
        /// Each sub-animation writes its value through a property setter into the transforms. The
        /// group's combined matrix is then read, or null is returned once disposed.
        /// </summary>
        private Matrix? ApplyAnimations(DateTime renderingTime)
        {
            if (Disposed) return null;
            if (animationTranslation != null)
                animationTranslation.PerformNextOnTarget(renderingTime);
            if(animationScale != null)
                animationScale.PerformNextOnTarget(renderingTime);
            if(animationRotate != null)
                animationRotate.PerformNextOnTarget(renderingTime);
            // Scale and rotation run after translation, so their pivot shifts are added on top of
            // that frame's position.
            return CalculateMatrix();
        }

        /// <summary>
        /// Unlike PerformNextOnTarget, this always assigns a new MatrixTransform.
        /// </summary>
        internal void ApplyMatrix()
        {
            var newMatrix = CalculateMatrix();
            if (newMatrix == null) return;

            element.RenderTransform = new MatrixTransform(newMatrix.Value);
        }

        /// <summary>
        /// Does nothing unless dynamic render scaling is enabled. On a thread other than the
        /// element's, it runs the update synchronously through the element's Dispatcher.
        /// </summary>
        private void CheckDynamicRenderAtScale()
        {
            if (Disposed) return;
            if (!currentState.EnableDynamicRenderAtScale) return;
            if (element == null) return;
            if (element.CheckAccess())
            {
                UpdateRenderAtScale();
            }else
                element.Dispatcher.Invoke(new Action(UpdateRenderAtScale));
        }

        /// <summary>
        /// Call when an animation ended or was aborted. Ends the overall animation if no other animations are running.
        /// </summary>
        private void CheckIfAnimationIsComplete()
        {
            // Only the scale and rotation setters use the pivot offset, so it is dropped as soon
            // as neither of them runs.
            if (animationScale == null && animationRotate == null)
                transformOriginDelta = null;

            // The composite ends only when all three sub-animation fields are null.
            if (animationTranslation != null || animationScale != null || animationRotate != null) return;
            IsEnded = true;
            ApplyMatrix();
            if (CompletedCallback != null) CompletedCallback();
        }

        /// <summary>
        /// Falls back to identity once the group has been released.
        /// </summary>
        private Matrix? CalculateMatrix()
        {
            if (Disposed) return null;
            return transformGroup == null ? Matrix.Identity : transformGroup.Value;
        }
        #endregion

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Fires any pending CompletedCallback once and clears it, disposes the running
        /// sub-animations, and drops references to the element and transforms.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            if (Disposed) return;
            if (managed)
            {
                if (CompletedCallback != null)
                {
                    CompletedCallback();
                    CompletedCallback = null;
                }

                if(animationTranslation != null)
                {
                    animationTranslation.Dispose();
                    animationTranslation = null;
                }
                if(animationScale != null)
                {
                    animationScale.Dispose();
                    animationScale = null;
                }
                if(animationRotate != null)
                {
                    animationRotate.Dispose();
                    animationRotate = null;
                }
                element = null;
                storyboard = null;
                translateTransform = null;
                scaleTransform = null;
                rotateTransform = null;
                transformGroup.Children.Clear();
                transformGroup = null;
                transformOriginDelta = null;
            }

            // The base then resets the shared fields and sets Disposed, which makes later setter
            // and Begin calls throw.
            base.Dispose(managed);
        }

        #endregion

        #region Other classes and stuff
        /// <summary>
        /// Sets the bitmap cache scale to the current scale times the configured factor, kept
        /// within MinRenderAtScale and MaxRenderAtScale. For example, a scale of 2 with a factor of
        /// 1.5 asks for 3 before clamping.
        /// </summary>
        private void UpdateRenderAtScale()
        {
            var scale = Math.Min(Math.Max(AnimationInterface.MinRenderAtScale, CurrentScale * currentState.DynamicRenderAtScaleFactor), AnimationInterface.MaxRenderAtScale);
            var bitmapCache = element.CacheMode as BitmapCache;
            // An existing BitmapCache is updated in place. Otherwise a new one with ClearType is
            // assigned.
            if (bitmapCache == null)
            {
                element.CacheMode = new BitmapCache(scale) { EnableClearType = true };
            }else
                bitmapCache.RenderAtScale = scale;
        }
        #endregion
    }
}
