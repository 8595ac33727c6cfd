/*
 * Extends TreeView with a bindable SelectedTreeItem and with attached properties that scroll a
 * TreeViewItem into view. Setting SelectedTreeItem looks up the matching generated container,
 * expands its ancestors if asked to, selects it and brings it into view. A null value clears the
 * selection instead. Selections made in the tree flow back through SelectedItemChanged, which
 * writes the item into SelectedTreeItem. That item is the object just selected, so the reference
 * check in SelectTreeViewItem ends the round trip.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Talsara.Wpf.Extensions;

namespace Talsara.Wpf.Controls
{
    public class BindableTreeView : TreeView
    {
        #region BringIntoViewDelayInMs
        /// <summary>
        /// The callback reads this from the TreeViewItem that changed. Plain PropertyMetadata
        /// doesn't inherit, so set it on each item, for example in an item style. The default of 0
        /// scrolls at once.
        /// </summary>
        public static readonly DependencyProperty BringIntoViewDelayInMsProperty = DependencyProperty.RegisterAttached("BringIntoViewDelayInMs", typeof(int), typeof(BindableTreeView), new PropertyMetadata(0));
        #endregion

        #region BringIntoViewWhenSelectedProperty
        /// <summary>
        /// The callback scrolls only when the value changes to true. It has to go back to false
        /// before it can fire again.
        /// </summary>
        public static readonly DependencyProperty BringIntoViewWhenSelectedProperty = DependencyProperty.RegisterAttached("BringIntoViewWhenSelected", typeof(bool), typeof(BindableTreeView), new UIPropertyMetadata(false, OnBringIntoViewWhenSelectedChanged));
        #endregion

        #region ExpandParentsOfSelectedItemProperty
        /// <summary>
        /// When true, every selection driven by SelectedTreeItem first expands the items that
        /// enclose the target.
        /// </summary>
        public static readonly DependencyProperty ExpandParentsOfSelectedItemProperty = DependencyProperty.Register("ExpandParentsOfSelectedItem", typeof(bool), typeof(BindableTreeView), new PropertyMetadata(false));

        #endregion

        #region SelectedTreeItemProperty
        /// <summary>
        /// A null value clears the selection. Any other value is searched for among the generated
        /// containers.
        /// </summary>
        public static readonly DependencyProperty SelectedTreeItemProperty = DependencyProperty.Register("SelectedTreeItem", typeof(object), typeof(BindableTreeView), new UIPropertyMetadata(null, OnSelectedTreeItemChanged));

     
        #endregion

        public BindableTreeView()
        {
            // Keeps SelectedTreeItem in step with selections made by the user or by setting
            // IsSelected.
            SelectedItemChanged += SelectedItemChangedHandler;
        }

        public bool ExpandParentsOfSelectedItem
        {
            get { return (bool)GetValue(ExpandParentsOfSelectedItemProperty); }
            set { SetValue(ExpandParentsOfSelectedItemProperty, value); }
        }

        public object SelectedTreeItem
        {
            get { return GetValue(SelectedTreeItemProperty); }
            set { SetValue(SelectedTreeItemProperty, value); }
        }


        public static int GetBringIntoViewDelayInMs(DependencyObject element)
        {
            return (int)element.GetValue(BringIntoViewDelayInMsProperty);
        }

        public static bool GetBringIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(BringIntoViewWhenSelectedProperty);
        }

        public static void SetBringIntoViewDelayInMs(DependencyObject element, int value)
        {
            element.SetValue(BringIntoViewDelayInMsProperty, value);
        }

        public static void SetBringIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(BringIntoViewWhenSelectedProperty, value);
        }

        private static void BringIntoView(TreeViewItem treeViewItem)
        {
            treeViewItem.BringIntoView();
        }

        private static void ExpandParents(TreeViewItem treeViewItem)
        {
            // Expands each TreeViewItem in the chain from GetParentPathAsChain and stops at the
            // first TreeView it meets.
            var chain = treeViewItem.GetParentPathAsChain();

            foreach (var depChainElement in chain)
            {
                var tvi = depChainElement as TreeViewItem;
                if (tvi != null)
                {
                    tvi.IsExpanded = true;
                    continue;
                }

                var tv = depChainElement as TreeView;
                if (tv != null)
                    break;
            }
        }

        private static void OnBringIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var item = depObj as TreeViewItem;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            if ((bool)e.NewValue)
            {
                // A delay below 1 scrolls at once. A delay of 250, for example, waits 250 ms
                // first.
                var delay = (int)depObj.GetValue(BringIntoViewDelayInMsProperty);

                if (delay < 1)
                {
                    item.BringIntoView();
                    return;
                }

                // Sleeping inside a started task keeps the caller from blocking. BeginInvoke moves
                // BringIntoView back onto the item's dispatcher thread.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(delay);
                    item.Dispatcher.BeginInvoke(new Action(item.BringIntoView));
                });
            }
        }

        private static void OnSelectedTreeItemChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var bindableTreeView = (BindableTreeView)dependencyObject;

            // With no items nothing can match, so the new value is only stored.
            if (!bindableTreeView.HasItems)
                return;

            var newValue = dependencyPropertyChangedEventArgs.NewValue;

            if (newValue == null)
                bindableTreeView.UnselectTreeViewItem();
            else
                bindableTreeView.SelectTreeViewItem(dependencyPropertyChangedEventArgs.NewValue);
        }

        /// <summary>
        /// Ancestors are expanded before selecting so the item is visible when it is scrolled to.
        /// Setting IsSelected triggers the write-back into SelectedTreeItem.
        /// </summary>
        private static void Select(TreeViewItem item, bool expandParents)
        {
            if (item == null)
                return;
            if (expandParents)
                ExpandParents(item);

            item.IsSelected = true;
            BringIntoView(item);
        }

        /// <summary>
        /// Searches depth-first below tvi and stops at the first match. ContainerFromItem returns
        /// null for items with no generated container, so unexpanded branches are skipped and give
        /// false.
        /// </summary>
        private static bool SelectTreeViewItem(TreeViewItem tvi, object item, bool expandParents)
        {
            if (tvi.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem)
            {
                Select(tvi.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem, expandParents);
                return true;
            }

            if (!tvi.HasItems)
                return false;

            foreach (var subitem in tvi.Items)
            {
                var subtvi = tvi.ItemContainerGenerator.ContainerFromItem(subitem) as TreeViewItem;
                if (subtvi != null && SelectTreeViewItem(subtvi, item, expandParents))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the value as a TreeViewItem, then as a top-level item, then searches every
        /// realized top-level branch.
        /// </summary>
        private void SelectTreeViewItem(object item)
        {
            if (SelectedItem == item)
                return;

            var tvi = item as TreeViewItem;
            if (tvi != null)
            {
                Select(tvi, ExpandParentsOfSelectedItem);
                return;
            }

            var treeViewItem = ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (treeViewItem != null)
            {
                Select(treeViewItem, ExpandParentsOfSelectedItem);
                return;
            }

            foreach (var mitem in Items)
            {
                var creeViewItem = ItemContainerGenerator.ContainerFromItem(mitem) as TreeViewItem;

                if (creeViewItem == null)
                    continue;

                SelectTreeViewItem(creeViewItem, item, ExpandParentsOfSelectedItem);
            }
        }

        /// <summary>
        /// Null isn't pushed, so clearing the selection in the tree leaves SelectedTreeItem at its
        /// last value.
        /// </summary>
        private void SelectedItemChangedHandler(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectedItem != null)
                SetValue(SelectedTreeItemProperty, SelectedItem);
        }

        private void UnselectTreeViewItem()
        {
            if (SelectedItem == null)
                return;

            if (SelectedItem is TreeViewItem)
            {
                ((TreeViewItem)SelectedItem).IsSelected = false;
                return;
            }

            // For data items, selecting and then deselecting the first top-level container leaves
            // nothing selected. The select step makes the handler store that container's item in
            // SelectedTreeItem, so the property is set back to null. The call that re-enters here
            // returns at once because SelectedItem is then null. If the first container isn't
            // generated, nothing changes.
            var item = ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;

            if (item != null)
            {
                item.IsSelected = true;
                item.IsSelected = false;
                SetValue(SelectedTreeItemProperty, null);
            }
        }
    }
}
