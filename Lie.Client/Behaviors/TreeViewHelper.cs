/*
 * Provides a bool attached property that, when true on an element, makes a left-button press on it
 * select the nearest enclosing TreeViewItem. Setting it to true subscribes to the element's
 * tunneling PreviewMouseLeftButtonDown through a weak event manager, and setting it to false
 * unsubscribes, so the subscription follows the property's value.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Lie.Client.Behaviors
{
    public class TreeViewHelper
    {
        #region SelectedTreeViewItemParentOnClick

        public static readonly DependencyProperty SelectedTreeViewItemParentOnClickProperty =
            DependencyProperty.RegisterAttached(
                "SelectedTreeViewItemParentOnClick",
                typeof(bool),
                typeof(TreeViewHelper),
                new PropertyMetadata(false, OnSelectedTreeViewItemParentOnClickChanged));

        public static bool GetSelectedTreeViewItemParentOnClick(DependencyObject element)
        {
            return (bool)element.GetValue(SelectedTreeViewItemParentOnClickProperty);
        }

        public static void SetSelectedTreeViewItemParentOnClick(DependencyObject element, bool value)
        {
            element.SetValue(SelectedTreeViewItemParentOnClickProperty, value);
        }

        private static void OnSelectedTreeViewItemParentOnClickChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var fe = dependencyObject as FrameworkElement;
            if (fe == null)
                return;

            // The change callback only runs when the value actually changes, so setting true again
            // does not add the handler twice.
            if ((bool)args.NewValue)
            {
                WeakEventManager<FrameworkElement, MouseButtonEventArgs>.AddHandler(
                    fe,
                    "PreviewMouseLeftButtonDown",
                    OnPreviewMouseLeftButtonDown);
            }
            else
            {
                WeakEventManager<FrameworkElement, MouseButtonEventArgs>.RemoveHandler(
                    fe,
                    "PreviewMouseLeftButtonDown",
                    OnPreviewMouseLeftButtonDown);
            }
        }

        /// <summary>
        /// sender is the element carrying the property, not the clicked child, so the TreeViewItem
        /// search starts from it; the event is not marked handled, so the click still reaches the
        /// controls underneath.
        /// </summary>
        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var source = sender as DependencyObject;
            if (source == null)
                return;

            var treeViewItem = source.TryFindParent<TreeViewItem>();
            if (treeViewItem == null)
                return;

            treeViewItem.IsSelected = true;
        }

        #endregion
    }
}
