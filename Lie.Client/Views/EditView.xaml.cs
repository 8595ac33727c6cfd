/*
 * Code-behind for the editing view. On first load it records the starting width of the grid's last
 * column and publishes each tab's position in the main tab control to static indexes on
 * EditViewModel, so the view model can switch tabs by index. Double-clicking the splitter puts
 * that recorded width back. A left click on a rendered preview page becomes a page-relative point,
 * which is matched to a bookmark and selected in the chapter tree.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Talsara.Extensions;
using Lie.Client.Domain;
using Lie.Client.ViewModels;

namespace Lie.Client.Views {
    /// <summary>
    /// Logica di interazione per EditView.xaml
    /// </summary>
    public partial class EditView {
        public EditView() {
            this.InitializeComponent();
            this.Loaded += this.EditView_Loaded;
        }

        private double editorWidth;

        private void EditView_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribing makes this setup run only once, even if the view is loaded again
            // later.
            this.Loaded -= this.EditView_Loaded;

            // With no columns there is no width to record, and the tab indexes also stay unset.
            if (this.GridWithSplitter is null || this.GridWithSplitter.ColumnDefinitions.None()) {
                return;
            }

            // The splitter double-click puts back this width.
            this.editorWidth = this.GridWithSplitter.ColumnDefinitions.Last().Width.Value;
            // IndexOf returns -1 for a tab that is not among the control's items.
            EditViewModel.TabIndexChapters = this.MainTabControl.Items.IndexOf(this.TabChapters);
            EditViewModel.TabIndexDeclarationOwners = this.MainTabControl.Items.IndexOf(this.TabDelcarationOwners);
            EditViewModel.TabIndexCreators = this.MainTabControl.Items.IndexOf(this.TabCreators);
            EditViewModel.TabIndexDocumentProperties = this.MainTabControl.Items.IndexOf(this.TabDocumentProperties);
            EditViewModel.TabIndexLcaTable = this.MainTabControl.Items.IndexOf(this.TabLcaTable);
            EditViewModel.TabIndexDocumentUsers = this.MainTabControl.Items.IndexOf(this.TabDocumentUsers);
            EditViewModel.TabIndexAttachments = this.MainTabControl.Items.IndexOf(this.TabAttachments);
        }

        private void GridSplitter_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (!(sender is GridSplitter)) {
                return;
            }

            if (this.GridWithSplitter is null || this.GridWithSplitter.ColumnDefinitions.None()) {
                return;
            }

            // GridLength(double) is a pixel width, so a recorded 300 resets the column to 300
            // pixels however far the splitter was dragged.
            this.GridWithSplitter.ColumnDefinitions.Last().Width = new GridLength(this.editorWidth);
        }

        private void UIElement_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Focusing the view itself takes keyboard focus away from the child that held it.
            this.Focusable = true;
            this.Focus();
        }

        private void PreviewPage_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var pageElement = sender as FrameworkElement;
            var page = pageElement?.DataContext as RenderedDocumentPage;
            var viewModel = this.DataContext as EditViewModel;
            var renderedDocument = viewModel?.Document?.RenderedDocument;
            // A zero-sized element would make the division below meaningless.
            if (page == null || renderedDocument == null || pageElement.ActualWidth <= 0 || pageElement.ActualHeight <= 0) {
                return;
            }

            // The occurrences hold their areas as fractions of the page, so the click is given
            // the same way.
            var position = e.GetPosition(pageElement);
            // For example, a click at (150, 400) on a 300 by 800 page gives (0.5, 0.5).
            var bookmarkName = renderedDocument.GetBookmarkNameFromCursorPosition(page.PageIndex, new Vector(position.X / pageElement.ActualWidth, position.Y / pageElement.ActualHeight));
            if (bookmarkName == null) {
                return;
            }

            // The bookmark under the cursor is chosen in the chapter tree, which marks it in the
            // preview and opens its editor.
            var link = viewModel.Document.Chapters.SelectMany(c => c.Contents).SelectMany(c => c.Bookmarks).FirstOrDefault(b => b.Name == bookmarkName);
            if (link == null) {
                return;
            }
            // Uses the chapters index published on load.
            viewModel.SelectedTabIndex = EditViewModel.TabIndexChapters;
            viewModel.SelectedTreeItem = link;
        }
    }
}
