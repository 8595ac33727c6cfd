/*
 * Hides the inline HTML editor of bookmark links in a tree view whenever that editor would reach
 * past the visible area. OnApplyTemplate finds the named scroll viewer in the template, fails if
 * it is missing, and subscribes weakly to its ScrollChanged event. Every scroll then runs
 * OnScrolled, which walks the generated containers of the second and third tree levels. For each
 * BookmarkLink being edited, it measures the vertical position relative to this tree view and sets
 * HideHtmlEditor. Failures during this walk are logged rather than thrown.
 */
using Lie.Client.Domain;
using Lie.Client.Domain.Base;
using Shared.Logging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lie.Client.Controls
{
    /// <summary>
    /// Custom TreeView, that wraps a <see cref="ScrollViewer"/>
    /// </summary>
    [TemplatePart(Name = PART_INTERNAL_SCROLL_VIEWER, Type = typeof(ScrollViewer))]
    internal class CustomTreeView : Talsara.Wpf.Controls.BindableTreeView
    {
        #region consts

        /// <summary>
        /// Fallback top offset of the editor inside an item, used when GetEditorOffset returns
        /// null.
        /// </summary>
        private const double ELEMENT_TOLERANCE = 10.0;
        private const string PART_INTERNAL_SCROLL_VIEWER = "PART_InternalScrollViewer";

        #endregion

        #region Fields

        /// <summary>
        /// Assigned in OnApplyTemplate and only used there to attach the scroll handler.
        /// </summary>
        private ScrollViewer internalScrollViewer;

        #endregion

        public override void OnApplyTemplate()
        {
            internalScrollViewer = GetTemplateChild(PART_INTERNAL_SCROLL_VIEWER) as ScrollViewer;

            // Without this part no scroll events would ever reach OnScrolled, so a wrong template
            // fails immediately.
            if (internalScrollViewer == null)
                throw new InvalidOperationException(string.Format(
                    "Das Template für den CustomTreeView enthält keinen '{0}'", PART_INTERNAL_SCROLL_VIEWER));

            // The weak subscription keeps the scroll viewer from holding this tree view alive
            // through the handler.
            WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.AddHandler(internalScrollViewer, "ScrollChanged", OnScrolled);

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Called when [scrolled].
        /// </summary>
        protected void OnScrolled()
        {
            try
            {
                // ContainerFromItem yields null for items whose container is not generated, and
                // OfType drops those nulls.
                var rootItems = (from o in Items.Cast<object>()
                                 select ItemContainerGenerator.ContainerFromItem(o)).OfType<TreeViewItem>().ToList();

                // Containers of the root items' direct children, the second tree level; root items
                // themselves are never checked.
                var unlimitedItems = rootItems
                    .SelectMany(tvi => tvi.Items.Cast<object>().Select(o => tvi.ItemContainerGenerator.ContainerFromItem(o)))
                    .OfType<TreeViewItem>();

                // Third tree level: children of those second-level containers that have items of
                // their own.
                var limitedItems = rootItems
                    .SelectMany(tvi => tvi.Items.Cast<object>().Select(o => tvi.ItemContainerGenerator.ContainerFromItem(o) as TreeViewItem))
                    .OfType<TreeViewItem>().Where(it => it.Items.Count > 0)
                    .SelectMany(tvi => tvi.Items.Cast<object>().Select(o => tvi.ItemContainerGenerator.ContainerFromItem(o)))
                    .OfType<TreeViewItem>();


                // Union removes duplicates, and the filter keeps only containers bound to a
                // BookmarkLink; TransformToAncestor gives each one's position relative to this
                // tree view.
                var gen = (from itm in unlimitedItems.Union(limitedItems)
                           select new { TreeViewItem = itm, BookmarkLink = itm.DataContext as BookmarkLink, Transform = itm.TransformToAncestor(this) as MatrixTransform }).Where(c => c.BookmarkLink != null);

                var actualHeight = ActualHeight;
                foreach (var me in gen)
                {
                    var factorH = 0.0;

                    // A transform that is not a MatrixTransform leaves the item treated as sitting
                    // at the top, offset 0.
                    if (me.Transform != null)
                        factorH = me.Transform.Matrix.OffsetY;

                    // Links not being edited keep whatever HideHtmlEditor value they already had.
                    if (me.BookmarkLink.IsBeingEdited)
                    {
                        var topH = 0.0;
                        var offset = me.BookmarkLink.GetEditorOffset() ?? ELEMENT_TOLERANCE;

                        topH = factorH + offset;

                        // Example: OffsetY 100 and a null editor offset give topH 110 and bottomH
                        // 100 + 10 + 365 = 475.
                        var diffElementset = offset + 365;

                        var bottomH = factorH + diffElementset;

                        // With ActualHeight 400, the example's bottomH of 475 reaches past the
                        // view, so the editor is hidden.
                        if (topH < 0 || bottomH >= actualHeight)
                        {
                            if (me.BookmarkLink != null)
                                me.BookmarkLink.HideHtmlEditor = true;
                        }
                        else
                        {
                            me.BookmarkLink.HideHtmlEditor = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logging here keeps a failed measurement from propagating out of the scroll
                // event.
                ClientEventSource.Log.OnAirSpaceScrollFixedCrashed(e);  
            }
        }

        private void OnScrolled(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            OnScrolled();
        }

    }
}
