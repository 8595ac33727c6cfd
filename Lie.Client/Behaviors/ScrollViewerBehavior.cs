/*
 * Keeps a ScrollViewer's vertical position in sync with a double attached property measured in
 * item heights rather than pixels. Setting RelativeOffset scrolls the viewer, and each scroll
 * writes the new pixel offset divided by the item height back into the property. The item height
 * comes from the first Viewbox child found, and both directions do nothing until one exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Talsara.Wpf.Extensions;

namespace Lie.Client.Behaviors
{
    public class ScrollViewerBehavior : Behavior<ScrollViewer>
    {
        #region dependency properties

        /// <summary>
        /// Defaults to 0.0. A scroll writes back a value whose change callback scrolls to the same
        /// pixel offset, so the two directions settle instead of drifting.
        /// </summary>
        public static readonly DependencyProperty RelativeOffsetProperty =
            DependencyProperty.RegisterAttached(
                "RelativeOffset",
                typeof(double),
                typeof(ScrollViewerBehavior),
                new PropertyMetadata(0.0, OnRelativeOffsetChanged));

        public static double GetRelativeOffset(DependencyObject element)
        {
            return (double)element.GetValue(RelativeOffsetProperty);
        }

        public static void SetRelativeOffset(DependencyObject element, double value)
        {
            element.SetValue(RelativeOffsetProperty, value);
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.AddHandler(
                AssociatedObject,
                "ScrollChanged",
                OnScrolled);
        }

        protected override void OnDetaching()
        {
            WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.RemoveHandler(
                AssociatedObject,
                "ScrollChanged",
                OnScrolled);
            base.OnDetaching();
        }

        /// <summary>
        /// Height includes the top and bottom margins, e.g. ActualHeight 30 with margins 5 and 5
        /// gives 40; returns null when no Viewbox is found.
        /// </summary>
        private static double? GetItemHeight(ScrollViewer scrollviewer)
        {
            var itemContainer = scrollviewer.GetChildrenOfType<Viewbox>().FirstOrDefault();
            return itemContainer == null ? null : (double?)(itemContainer.ActualHeight + itemContainer.Margin.Top + itemContainer.Margin.Bottom);
        }

        private static void OnRelativeOffsetChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var scrollviewwer = dependencyObject as ScrollViewer;
            if (scrollviewwer == null)
                return;

            // Negative values are clamped to zero so the viewer never scrolls above the top; e.g.
            // 2.5 with an item height of 40 scrolls to 100 pixels.
            var relativeOffset = Math.Max(0.0, (double)args.NewValue);

            var itemHeight = GetItemHeight(scrollviewwer);
            if (!itemHeight.HasValue)
                return;

            scrollviewwer.ScrollToVerticalOffset(itemHeight.Value * relativeOffset);
        }

        private void OnScrolled(object sender, ScrollChangedEventArgs e)
        {
            var scrollviewer = sender as ScrollViewer;
            if (scrollviewer == null)
                return;

            var itemHeight = GetItemHeight(scrollviewer);
            // A zero height is skipped to avoid dividing by zero.
            if (!itemHeight.HasValue || itemHeight.Value == 0.0)
                return;

            AssociatedObject.SetValue(RelativeOffsetProperty, e.VerticalOffset / itemHeight.Value);
        }
    }
}
