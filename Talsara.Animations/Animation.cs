/*
 * Attached Vector properties let markup move a FrameworkElement. Changing Position hands the new
 * vector to the element's Move extension. Changing OpenPosition places the element at that vector,
 * sets its scale to 0, then calls Scale toward 1 with the OpenPositionDuration read at that
 * moment. WPF runs these callbacks only when the value actually changes, so assigning the same
 * vector again does nothing; so does assigning the default zero vector on a fresh element.
 */
using System;
using System.Windows;
using Talsara.Animations.Core;

namespace Talsara.Animations
{
    public class Animation
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached("Position", typeof(Vector), typeof(Animation), new PropertyMetadata(default(Vector), OnPositionChanged));

        public static readonly DependencyProperty OpenPositionProperty = DependencyProperty.RegisterAttached("OpenPosition", typeof(Vector), typeof(Animation), new PropertyMetadata(default(Vector), OnOpenPositionChanged));

        /// <summary>
        /// Has no change callback and is only read inside OnOpenPositionChanged, so it must be set
        /// before OpenPosition for the duration to apply to that opening.
        /// </summary>
        public static readonly DependencyProperty OpenPositionDurationProperty = DependencyProperty.RegisterAttached("OpenPositionDuration", typeof(TimeSpan?), typeof(Animation), new PropertyMetadata(default(TimeSpan?)));

        public static void SetOpenPositionDuration(DependencyObject element, TimeSpan? value)
        {
            element.SetValue(OpenPositionDurationProperty, value);
        }

        public static TimeSpan? GetOpenPositionDuration(DependencyObject element)
        {
            return (TimeSpan?)element.GetValue(OpenPositionDurationProperty);
        }

        public static void SetOpenPosition(DependencyObject element, Vector value)
        {
            element.SetValue(OpenPositionProperty, value);
        }

        public static Vector GetOpenPosition(DependencyObject element)
        {
            return (Vector)element.GetValue(OpenPositionProperty);
        }

        public static Vector GetPosition(DependencyObject element)
        {
            return (Vector)element.GetValue(PositionProperty);
        }

        public static void SetPosition(DependencyObject element, Vector value)
        {
            element.SetValue(PositionProperty, value);
        }

        static void OnPositionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Targets that are not a FrameworkElement can still hold the attached value, but the
            // callback returns without moving them.
            var element = dependencyObject as FrameworkElement;
            if (element == null)
                return;

            var newPosition = (Vector)args.NewValue;
            element.Move(newPosition);
        }

        static void OnOpenPositionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var element = dependencyObject as FrameworkElement;
            if (element == null)
                return;

            var openPositionDuration = GetOpenPositionDuration(element);
            
            // Position is set first and scale forced to 0 before Scale(1, ...), so the element
            // starts at the new spot collapsed; a null duration is passed through to Scale
            // unchanged.
            element.SetPosition((Vector)args.NewValue);
            element.SetScale(0);
            element.Scale(1, openPositionDuration);
        }
    }
}
