using System;
using System.Windows;
using System.Windows.Media.Animation;
using Talsara.Animations.Animations;
using Talsara.Animations.Core;
using Talsara.Animations.Enums;

namespace Talsara.Animations
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        ///Abort all animations from this element, removing other animations applied on it
        /// </summary>
        public static void AbortAnimation(this FrameworkElement element, AnimationType abortWhat)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            Animator.AbortAnimation(element, abortWhat);
        }

        /// <summary>
        /// Animate element opacity
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        public static void AnimateOpacity(
            this FrameworkElement element,
            double opacity,
            TimeSpan? duration = null,
            IEasingFunction easing = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }

            Animator.StartNewOpacityAnimation(element, opacity, duration.Value, easing);
        }

        /// <summary>
        /// Animate element with the possibility to set all the center-based transformations at the same time
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="position">the nullable new center-based position of the element. null to ignore</param>
        /// <param name="scale">the nullable new center-based scale of the element. null to ignore</param>
        /// <param name="rotation">the nullable new top-left-based rotation of the element.  null to ignore</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void Animate(
            this FrameworkElement element,
            Vector? position = null,
            double? scale = null,
            double? rotation = null,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }

            // The callback is registered before the animation starts. Each call adds another
            // registration, so repeated calls stack callbacks instead of replacing them.
            if (callback != null)
            {
                Animator.RegisterCallback(element, callback);
            }

            Animator.Animate(element, position, scale, rotation, duration.Value, easing);
        }

        /// <summary>
        /// Animate element given exising TransformInfo
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="transformInfo">the new element transform</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void Animate(
            this FrameworkElement element,
            TransformInfo transformInfo,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }

            // Null fields of transformInfo are passed on as null and leave those transforms
            // unchanged. Reading the fields dereferences transformInfo, so a null transformInfo
            // throws NullReferenceException, not ArgumentNullException.
            element.Animate(
                position: transformInfo.Position,
                scale: transformInfo.Scale,
                rotation: transformInfo.Rotation,
                duration: duration,
                easing: easing,
                callback: callback);
        }

        /// <summary>
        /// Animate element position with the element referenced as top-left based
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="position">the nullable new top-left-based absolute position of the element. null to ignore</param>
        /// <param name="scale">the nullable new center-based element scale of the element. null to ignore</param>
        /// <param name="rotation">the nullable new top-left-based element rotation of the element. null to ignore</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void AnimateTopLeftBased(
            this FrameworkElement element,
            Vector? position = null,
            double? scale = null,
            double? rotation = null,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            // Uses ActualWidth/ActualHeight once layout has run; before the first layout pass they
            // are 0, so the declared Width/Height is used instead, which may be NaN when unset.
            Vector realSize = new Vector(element.ActualWidth > 0 ? element.ActualWidth : element.Width, element.ActualHeight > 0 ? element.ActualHeight : element.Height);
            // Converts a top-left position to the center-based one Animate expects by adding half
            // the scaled size. Example: position (10,20), size 100x50, scale 2 gives (110,70). A
            // null position stays null, because lifted vector arithmetic yields null.
            Vector? realCenterBasedPosition = position + (realSize * (scale ?? element.GetScale())) / 2;
            // Null duration is not resolved here; Animate substitutes DefaultAnimationTime. No
            // null check guards element, so a null element fails on the size read above instead of
            // raising ArgumentNullException.
            element.Animate(realCenterBasedPosition, scale, rotation, duration, easing, callback);
        }

        /// <summary>
        /// Animate element to match as closely as possible the other element
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="other">the element that will be used as refence for the animation</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void AnimateToMatchElement(
            this FrameworkElement element,
            FrameworkElement other,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            // The target's center-based position, scale and rotation are read through the
            // extension getters, so a null or stateless other yields position (0,0), scale 1 and
            // rotation 0 rather than throwing.
            Vector position = GetPosition(other);
            var scale = GetScale(other);
            var rotation = GetRotation(other);

            // Position, scale and rotation are always passed as values here, so all three
            // transforms are animated even when other already matches on some of them.
            element.Animate(position, scale, rotation, duration, easing, callback);
        }

        #region Basic Animations
        /// <summary>
        /// Animate element position
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="position">the new center-based position of the element</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void Move(
            this FrameworkElement element,
            Vector position,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }

            // As in Animate, registration comes first and callbacks from repeated calls
            // accumulate.
            if (callback != null)
            {
                Animator.RegisterCallback(element,callback);
            }

            Animator.StartNewTranslateAnimation(element, position, duration.Value, easing);
        }

        /// <summary>
        /// Animate element rotation
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="rotation">the new rotation of the element</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void Rotate(
            this FrameworkElement element,
            double rotation,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }

            if (callback != null)
            {
                Animator.RegisterCallback(element, callback);
            }

            Animator.StartNewRotateAnimation(element, rotation, duration.Value, easing);
        }

        /// <summary>
        /// Animate element scale
        /// </summary>
        /// <param name="element">the element to animate</param>
        /// <param name="scale">the new center-based scale of the element</param>
        /// <param name="duration">animation duration. if null uses <see cref="Animator.DefaultAnimationTime"/></param>
        /// <param name="callback">called after animation, calls will stack up</param>
        public static void Scale(
            this FrameworkElement element,
            double scale,
            TimeSpan? duration = null,
            IEasingFunction easing = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (duration == null)
            {
                duration = Animator.DefaultAnimationTime;
            }
            if (callback != null)
            {
                Animator.RegisterCallback(element, callback);
            }

            Animator.StartNewScaleAnimation(element, scale, duration.Value, easing);
        }
        #endregion


        #region Get transform properties
        /// <summary>
        /// Get the element center-based position
        /// </summary>
        /// <returns>the position of the element, default if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static Vector GetPosition(this FrameworkElement element)
        {
            if (element == null)
            {
                return default(Vector);
            }
            Vector? value = Animator.GetPosition(element);
            return value ?? default(Vector);
        }

        /// <summary>
        /// Get the element top-left-based position
        /// </summary>
        /// <returns>the position of the top-left-point of the element, default if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static Vector GetTopLeftAbsolute(this FrameworkElement element)
        {
            if (element == null)
            {
                return default(Vector);
            }
            Vector? value = Animator.GetTopLeftAbsolute(element);
            return value ?? default(Vector);
        }

        /// <summary>
        /// Get element scale
        /// </summary>
        /// <returns>the scale of the element, 1 if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static double GetScale(this FrameworkElement element)
        {
            if (element == null)
            {
                // A null element reports the identity scale 1, not 0, so callers that multiply by
                // it keep sizes unchanged.
                return 1d;
            }
            double? value = Animator.GetScale(element);
            return value ?? 1d;
        }

        /// <summary>
        /// Get element rotation
        /// </summary>
        /// <returns>the rotation of the element, 0 if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static double GetRotation(this FrameworkElement element)
        {
            if (element == null)
            {
                // A null element reports rotation 0, matching an untransformed element.
                return 0d;
            }
            double? value = Animator.GetRotation(element);
            return value ?? 0d;
        }

        /// <summary>
        /// Get element center point as relative
        /// </summary>
        /// <returns>the center of the element relative to the top-left point as a 0-1 value, default if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static Vector GetRelativeCenter(this FrameworkElement element)
        {
            if (element == null)
            {
                return default(Vector);
            }
            Vector? value = Animator.GetCenterToTopLeftRelative(element);
            return value ?? default(Vector);
        }

        /// <summary>
        /// Get the element real size, calculated as size (width,height) * scale
        /// </summary>
        /// <returns>the real element size, default if element null or no state and does not have an animation Rendertransform attached (attaches state on first MeasureOverride)</returns>
        public static Vector GetRealSize(this FrameworkElement element)
        {
            if (element == null)
            {
                return default(Vector);
            }
            Vector? value = Animator.GetRealSize(element);
            return value ?? default(Vector);
        }

        /// <summary>
        /// Returns the original, non transformed element size
        /// </summary>
        /// <returns>original size if element is not null, default otherwise</returns>
        public static Vector GetOriginalSize(this FrameworkElement element)
        {
            if (element == null)
            {
                return default(Vector);
            }
            // A size within 0.001 of zero counts as not yet laid out, and the declared
            // Width/Height is used instead. An unset Width is NaN, so the result can contain NaN
            // before layout.
            var w = Math.Abs(element.ActualWidth) > 0.001 ? element.ActualWidth : element.Width;
            var h = Math.Abs(element.ActualHeight) > 0.001 ? element.ActualHeight : element.Height;
            return new Vector(w, h);
        }

        /// <summary>
        /// Get the element TransformInfo
        /// </summary>
        /// <returns>A copy of the element TransformInfo or null if element is null</returns>
        public static TransformInfo GetTransformInfo(this FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }

            // The comment above promises a copy; making that copy is left to
            // Animator.GetTransformInfo.
            return Animator.GetTransformInfo(element);
        }

        /// <summary>
        /// Check if the element has at least one state attached
        /// </summary>
        /// <returns>true if the element has at least one animation state</returns>
        public static bool HasAnimationState(this FrameworkElement element)
        {
            if(element == null)
            {
                return false;
            }

            return Animator.HasAnimationState(element);
        }

        /// <summary>
        /// Utility function to check if this element is animating
        /// </summary>
        /// <returns>true if the element is animating, false otherwise</returns>
        public static bool IsAnimating(this FrameworkElement element)
        {
            if (element == null)
            {
                return false;
            }

            return Animator.IsAnimating(element);
        }

        #endregion

        #region Get/Set transform info or partial transform info

        /// <summary>
        /// Main function for manipulation via deltas.
        /// Look at <see cref="Animator.ApplyDelta"/> for a full description of what the method does.
        /// All values in this method are relative to the ManipulationContainer. Manipulation container is the RenderTransformOrigin by default
        /// If scaleDeltaFactor is omitted or null, the scale will not be changed, otherwise the current element scale will be multipied by factor scaleDeltaFactor
        /// If rotationDeltaDegrees is omitted or null, the rotation will not be changed, otherwise the current element rotation will be added by rotationDeltaDegrees, and then normalized between 0° ang 360°
        /// </summary>
        /// <param name="positionDelta">delta of position to be applied, default position means no translation</param>
        /// <param name="scaleDeltaFactor">scale factor to be used as multiplier</param>
        /// <param name="rotationDeltaDegrees">degrees to be added to actual rotation degrees,normalized between 0° and 360°</param>
        /// <param name="manipulationCenterDelta">delta of center to be applied, default position means that the center will not be moved as the delta has everything included already. See Animator.ApplyDelta for an example</param>
        public static void ApplyDelta(
            this FrameworkElement element,
            Vector? positionDelta = null,
            double? scaleDeltaFactor = null,
            double? rotationDeltaDegrees = null,
            Vector? manipulationCenterDelta = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // With no position, scale or rotation delta there is nothing to do, so a lone
            // manipulationCenterDelta is ignored.
            if (positionDelta == null && scaleDeltaFactor == null && rotationDeltaDegrees == null)
            {
                return;
            }

            Animator.ApplyDelta(element, positionDelta, scaleDeltaFactor, rotationDeltaDegrees, manipulationCenterDelta);
        }

        /// <summary>
        /// Apply delta with <see cref="Animator.DefaultAnimationTime"/>
        /// Look at <see cref="FrameworkElementExtensions.ApplyDelta"/> for a full description
        /// Look at <see cref="Animator.ApplyDeltaSmoothly"/> for a full description of what the function does
        /// </summary>
        public static void ApplyDeltaSmoothly(
            this FrameworkElement element,
            Vector? positionDelta = null,
            double? scaleDeltaFactor = null,
            double? rotationDeltaDegrees = null,
            TimeSpan? duration = null,
            Vector? manipulationCenterDelta = null,
            Action callback = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Same early exit as ApplyDelta. The callback is not registered in this case, so it
            // never runs.
            if (positionDelta == null && scaleDeltaFactor == null && rotationDeltaDegrees == null)
            {
                return;
            }

            // The duration may still be null here and is passed on unresolved; substituting the
            // default is left to Animator.
            Animator.ApplyDeltaSmoothly(element, positionDelta, scaleDeltaFactor, rotationDeltaDegrees, duration, manipulationCenterDelta, callback);
        }

        /// <summary>
        /// Use extension ApplyDelta instead to do more changes at same time
        /// Apply a delta only to the position of the element
        /// </summary>
        public static void ApplyDeltaPosition(this FrameworkElement element, Vector delta)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.ApplyDeltaPosition(element, delta);
        }

        /// <summary>
        /// Use extension ApplyDelta instead to do more changes at same time
        /// Apply a delta only to the scale of the element
        /// </summary>
        public static void ApplyDeltaScale(this FrameworkElement element, double factor, Vector? manipulationCenter = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.ApplyDeltaScale(element, factor, manipulationCenter);
        }

        /// <summary>
        /// Use extension ApplyDelta instead to do more changes at same time
        /// Apply a delta only to the rotation of the element
        /// </summary>
        public static void ApplyDeltaRotation(this FrameworkElement element, double degrees, Vector? manipulationCenter = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.ApplyDeltaRotation(element, degrees, manipulationCenter);
        }

        /// <summary>
        /// Set a flag that automatically rasterize element when it is smaller than Animator.ScaleFactorThreshold so that it always looks smooth
        /// </summary>
        /// <param name="element">the element that will be rasterized</param>
        /// <param name="enable">true to rasterize element when scale is less that scalefactorThreshold</param>
        public static void SetDynamicRenderAtScale(this FrameworkElement element, bool enable)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.SetDynamicRenderAtScale(element, enable);
        }

        /// <summary>
        /// Set scale factor threshold for dynamic rasterization. Until dynamic rasterization is not enanled (see SetDynamicRenderAtScale) this does nothing.
        /// </summary>
        public static void SetDynamicRenderAtScaleFactor(this FrameworkElement element, double factor)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // The absolute value is taken, so a negative factor behaves like its positive
            // counterpart.
            Animator.SetDynamicRenderAtScaleFactor(element, Math.Abs(factor));
        }

        /// <summary>
        /// Set the element position to the specified center based position
        /// </summary>
        public static void SetPosition(this FrameworkElement element, Vector position)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.SetPosition(element, position);
        }

        /// <summary>
        /// Set the element absolute rotation
        /// </summary>
        /// <param name="rotation">absolute new rotation value</param>
        /// <param name="manipulationCenter">if null the rotation is made with respect to the element RenderTransformOrigin</param>
        public static void SetRotation(this FrameworkElement element, double rotation, Vector? manipulationCenter = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.SetRotation(element, rotation, manipulationCenter);
        }

        /// <summary>
        /// Set the element absolute scale
        /// </summary>
        /// <param name="scale">absolute new scale value, must be greater than 0</param>
        /// <param name="manipulationCenter">if null the scaling is made with respect to the element RenderTransformOrigin</param>
        public static void SetScale(this FrameworkElement element, double scale, Vector? manipulationCenter = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Animator.SetScale(element, scale, manipulationCenter);
        }

        /// <summary>
        /// Applies transform to the element
        /// </summary>
        /// <param name="info">The transform to apply</param>
        public static void SetTransformInfo(this FrameworkElement element, TransformInfo info)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Only info is checked here; its individual fields may still be null.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            Animator.SetTransformInfo(element, info);
        }
        #endregion
    }
}
