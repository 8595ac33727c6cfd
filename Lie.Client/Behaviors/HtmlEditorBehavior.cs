/*
 * Connects a WpfHtmlEditor to bindable formatting flags and to image-paste commands. Once
 * attached, the behavior listens weakly to the editor's SelectionChanged and HtmlChanged events.
 * On each event it writes six attached boolean flags on the editor from its StateQuery, so
 * bindings can follow the current selection. Two shared static commands take the editor as their
 * parameter. They copy or save the clipboard image into the current document's asset folder and
 * splice an img tag into BodyHtml at the caret. A static helper maps an index counted in plain
 * text to its position in the tagged HTML.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Talsara.UI.Commands;
using Talsara.Wpf.Tools;
using Lie.Client.ViewModels;
using SpiceLogic.HtmlEditorControl.Domain.BOs.DTOs;
using SpiceLogic.HtmlEditorControl.Domain.Services;
using SpiceLogic.WpfHtmlEditor;

namespace Lie.Client.Behaviors
{
    public class HtmlEditorBehavior : Behavior<WpfHtmlEditor>
    {
        /// <summary>
        /// These attached flags mirror the formatting of the current selection, and each defaults
        /// to false. In this class their setters are called only from OnSelectionChanged.
        /// </summary>
        public static readonly DependencyProperty IsSelectedBulletedProperty =
            DependencyProperty.RegisterAttached("IsSelectedBulleted", typeof(bool), typeof(HtmlEditorBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectionBoldProperty =
            DependencyProperty.RegisterAttached("IsSelectionBold", typeof(bool), typeof(HtmlEditorBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectionItalicProperty =
            DependencyProperty.RegisterAttached("IsSelectionItalic", typeof(bool), typeof(HtmlEditorBehavior),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectionSubscriptProperty =
           DependencyProperty.RegisterAttached("IsSelectionSubscript", typeof(bool), typeof(HtmlEditorBehavior),
               new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectionSuperscriptProperty =
           DependencyProperty.RegisterAttached("IsSelectionSuperscript", typeof(bool), typeof(HtmlEditorBehavior),
               new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectionUnderlineProperty =
            DependencyProperty.RegisterAttached("IsSelectionUnderline", typeof(bool), typeof(HtmlEditorBehavior),
                new PropertyMetadata(false));

        /// <summary>
        /// The commands are built lazily and stored in static fields, so every editor shares one
        /// instance of each. The target editor arrives as the command parameter.
        /// </summary>
        private static ICommand _insertImageCommand;
        private static ICommand _insertWideImageCommand;
        /// <summary>
        /// Inserts a narrow image. A null editor parameter does nothing.
        /// </summary>
        public static ICommand InsertImageCommand => _insertImageCommand ?? (_insertImageCommand = new RelayCommand<WpfHtmlEditor>(rtb =>
        {
            if (rtb is null)
            {
                return;
            }

            InsertImage(rtb, false);
        }, CanInsertImage));
        /// <summary>
        /// Works like InsertImageCommand but marks the image wide, which changes the class and
        /// width written into the img tag.
        /// </summary>
        public static ICommand InsertWideImageCommand => _insertWideImageCommand ?? (_insertWideImageCommand = new RelayCommand<WpfHtmlEditor>(rtb =>
                                                         {
                                                             if (rtb is null)
                                                             {
                                                                 return;
                                                             }

                                                             InsertImage(rtb, true);
                                                         }, CanInsertImage));

        public static bool GetIsSelectedBulleted(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectedBulletedProperty);
        }

        public static bool GetIsSelectionBold(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectionBoldProperty);
        }

        public static bool GetIsSelectionItalic(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectionItalicProperty);
        }

        public static bool GetIsSelectionSubscript(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectionSubscriptProperty);
        }

        public static bool GetIsSelectionSuperscript(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectionSuperscriptProperty);
        }

        public static bool GetIsSelectionUnderline(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectionUnderlineProperty);
        }

        public static void SetIsSelectedBulleted(DependencyObject element, bool value)
        {
            element.SetValue(IsSelectedBulletedProperty, value);
        }

        /// <summary>
        /// The setters take bool?, so a null state is ignored and the flag keeps its previous
        /// value. The bulleted setter takes a plain bool instead.
        /// </summary>
        public static void SetIsSelectionBold(DependencyObject element, bool? value)
        {
            if (value is null)
            {
                return;
            }

            element.SetValue(IsSelectionBoldProperty, value.Value);
        }

        public static void SetIsSelectionItalic(DependencyObject element, bool? value)
        {
            if (value is null)
            {
                return;
            }

            element.SetValue(IsSelectionItalicProperty, value.Value);
        }

        public static void SetIsSelectionSubscript(DependencyObject element, bool? value)
        {
            if (value is null)
            {
                return;
            }
            element.SetValue(IsSelectionSubscriptProperty, value);
        }

        public static void SetIsSelectionSuperscript(DependencyObject element, bool? value)
        {
            if (value is null)
            {
                return;
            }

            element.SetValue(IsSelectionSuperscriptProperty, value);
        }

        public static void SetIsSelectionUnderline(DependencyObject element, bool? value)
        {
            if (value is null)
            {
                return;
            }

            element.SetValue(IsSelectionUnderlineProperty, value.Value);
        }

        /// <summary>
        /// Refreshes all six flags without waiting for an editor event. OnSelectionChanged ignores
        /// its sender and args, so passing nulls is fine.
        /// </summary>
        public void UpdateBoundValues()
        {
            OnSelectionChanged(null, null);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Both events feed the same handler, so the flags refresh after caret moves and after
            // content edits. The weak subscription keeps the editor's events from holding the
            // behavior alive.
            WeakEventManager<WpfHtmlEditor, RoutedEventArgs>.AddHandler(AssociatedObject, "SelectionChanged", OnSelectionChanged);
            WeakEventManager<WpfHtmlEditor, EventArgs>.AddHandler(AssociatedObject, "HtmlChanged", OnSelectionChanged);
        }

        protected override void OnDetaching()
        {
            // The handlers are removed before the base call, while AssociatedObject still refers
            // to the editor they were added to.
            WeakEventManager<WpfHtmlEditor, RoutedEventArgs>.RemoveHandler(AssociatedObject, "SelectionChanged", OnSelectionChanged);
            WeakEventManager<WpfHtmlEditor, EventArgs>.RemoveHandler(AssociatedObject, "HtmlChanged", OnSelectionChanged);
            base.OnDetaching();
        }

        private static bool CanInsertImage(WpfHtmlEditor editor)
        {
            if (editor is null)
            {
                return false;
            }

            // Execution is enabled only when the clipboard holds a file list or a bitmap and the
            // editor is enabled. The file list's contents are not checked here, so execution can
            // still find nothing usable.
            var canCopy = Clipboard.ContainsFileDropList() || Clipboard.ContainsImage();

            return canCopy && (bool)editor.GetValue(UIElement.IsEnabledProperty);
        }

        private static Uri GetImageUriFromClipboard()
        {
            try
            {
                // A fresh GUID name avoids clashing with earlier assets. The .png extension
                // applies to bitmaps, while a copied file keeps its own extension.
                var newImageName = $"{Guid.NewGuid()}_0.png";
                // This needs EditViewModel.Instance to have a document with a container. A failure
                // in that chain ends in the catch block, and the method returns null.
                var newImageUri = new Uri(Path.Combine(EditViewModel.Instance.Document.DocumentContainer.AssetFolder, newImageName), UriKind.Absolute);

                if (Clipboard.ContainsFileDropList())
                {
                    // Only the first dropped path is used. If that path is blank or the file is
                    // missing, the code falls through to the bitmap check.
                    var originalFile = Clipboard.GetFileDropList().Cast<string>().FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(originalFile) && File.Exists(originalFile))
                    {
                        var extension = Path.GetExtension(originalFile);
                        var fileTmp = Path.ChangeExtension(newImageUri.LocalPath, extension);
                        // File.Copy without overwrite throws if the target exists, which the GUID
                        // name makes unlikely. Any failure is caught below.
                        File.Copy(originalFile, fileTmp);

                        return new Uri(fileTmp, UriKind.Absolute);
                    }
                }

                if (Clipboard.ContainsImage())
                {
                    ImageHelper.SaveClipboardImageToFile(newImageUri.LocalPath);
                    return newImageUri;
                }
            }
            catch (Exception ex)
            {
                // Any failure is written to the console and reported as null, which makes
                // InsertImage stop without changing the HTML.
                Console.WriteLine(ex);
            }

            return null;
        }

        private static void InsertImage(WpfHtmlEditor editor, bool isWideImage)
        {
            // Without a selection object there is no place to insert, so nothing happens, not even
            // the clipboard copy.
            if (editor.Selection is null)
            {
                return;
            }

            var tmpImage = GetImageUriFromClipboard();
            if (tmpImage is null)
            {
                return;
            }

            // The editor's own paste runs first, so the selection and caret read below reflect the
            // state after it.
            editor.Editor.Paste();

            SelectionInfo selectionInfo = editor.Selection.GetSelectionInfo();
            var htmlIndex = selectionInfo.StartIndex;
            // Length is the size of the selected span. That many characters after the caret are
            // dropped, so a selection is replaced by the image.
            var htmlLength = selectionInfo.Length;

            // We need to do some work here because we don't have access to the whole string html code
            // and the selection info return the cursor position starting from the plain text version
            string fullHtml = editor.BodyHtml;
            var caretPosition = editor.Caret.GetCaretIndexInHtml();

            // It happens sometimes that caretPosition is out of bounds.
            if (caretPosition > fullHtml.Length)
            {
                // Example: with a 40-character body and a caret index of 45, the caret is clamped
                // to 40. firstPart becomes the whole body, secondPart is empty, and the image is
                // appended at the end.
                caretPosition = fullHtml.Length;
            }

            string firstPart = fullHtml.Substring(0, caretPosition);
            // caretPosition plus htmlLength can still exceed fullHtml.Length, so the start is
            // clamped to the end.
            string secondPart = fullHtml.Substring(Math.Min(caretPosition + htmlLength, fullHtml.Length));
            // Wide images get class imagewide and the full-width constant, and narrow ones get
            // imagenarrow and the text-column width. The src is the URI's AbsolutePath, which is
            // the escaped path without the file scheme.
            var imageString = $"<img src=\"{tmpImage.AbsolutePath}\" class=\"{(isWideImage ? "imagewide" : "imagenarrow")}\" width=\"{(isWideImage ? Lie.Legacy.GlobalConstants.HtmlFullWidth : Lie.Legacy.GlobalConstants.HtmlTextColumnWidth)}\"/>";

            var updatedHtml = firstPart + imageString + secondPart;

            // Assigning BodyHtml replaces the whole body with the spliced string.
            editor.BodyHtml = updatedHtml;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            var selectedText = AssociatedObject.Selection?.GetSelectedText();

            // An empty or whitespace-only selection clears every flag instead of querying the
            // editor. This includes the case where Selection is null.
            if (string.IsNullOrWhiteSpace(selectedText))
            {
                SetIsSelectionBold(AssociatedObject, false);
                SetIsSelectionItalic(AssociatedObject, false);
                SetIsSelectionUnderline(AssociatedObject, false);
                SetIsSelectionSubscript(AssociatedObject, false);
                SetIsSelectionSuperscript(AssociatedObject, false);
                SetIsSelectedBulleted(AssociatedObject, false);
                return;
            }

            // Each query reports the state at the current selection. Because the results go
            // through the nullable setters, a null answer leaves that flag as it was.
            var isBold = AssociatedObject.StateQuery.IsBold();
            var isItalic = AssociatedObject.StateQuery.IsItalic();
            var isUnderline = AssociatedObject.StateQuery.IsUnderline();
            var isSubscript = AssociatedObject.StateQuery.IsSubscript();
            var isSuperscript = AssociatedObject.StateQuery.IsSuperscript();
            var isUnorderedList = AssociatedObject.StateQuery.IsUnorderedList();

            SetIsSelectionBold(AssociatedObject, isBold);
            SetIsSelectionItalic(AssociatedObject, isItalic);
            SetIsSelectionUnderline(AssociatedObject, isUnderline);
            SetIsSelectionSubscript(AssociatedObject, isSubscript);
            SetIsSelectionSuperscript(AssociatedObject, isSuperscript);
            SetIsSelectedBulleted(AssociatedObject, isUnorderedList);
        }

        /// <summary>
        /// The SpiceLogic editor cannot "walkthrough" the fake HMTL tags when we try to
        /// detect if the selected text is superscript, subscript or bold meanwhile removes
        /// it when formatting the text. This method elaborates the html code with the fake html
        /// tags and tells the index in the actual (with html tags) html code for the selectionIndex
        /// that is calculated on the html code without the html tags.
        /// </summary>
        public static int GetRealIndexInHtmlCode(string htmlCode, int selectionIndex)
        {
            if (htmlCode is null)
            {
                throw new ArgumentNullException(nameof(htmlCode));
            }

            // The valid range is 0 through htmlCode.Length inclusive, so an index just past the
            // last character is accepted.
            if (selectionIndex < 0)
            {
                throw new ArgumentException("The selection index cannot be negative", nameof(selectionIndex));
            }

            if (selectionIndex > htmlCode.Length)
            {
                throw new ArgumentException("The selection index cannot be greater than the length of the provided html code");
            }

            // Matches both tags and entities; an entity such as "&amp;" stands for one visible
            // character, which is why one is taken back after removing it.
            Regex regex = new Regex("<[^>]+>|&[^;]+;");
            // This holds the characters of tags and entities skipped so far before the selection,
            // counting each entity as one character fewer.
            var spaceToAdd = 0;
            bool matchFound;
            // Each pass removes the first remaining match, leaving one character for an entity, so
            // later matches shift left and their index compares directly against the plain-text
            // selectionIndex.
            do
            {
                matchFound = false;
                // The regex runs again on the shortened string in every pass, so each match is the
                // earliest tag or entity that remains.
                var match = regex.Match(htmlCode);
                if (match.Success)
                {
                    matchFound = true;
                    var htmlTag = match.Groups[0];
                    var htmlTagStartIndexInHtml = htmlTag.Index;
                    var htmlTagLength = htmlTag.Length;
                    var isEntity = htmlTag.Value.StartsWith("&", StringComparison.OrdinalIgnoreCase);
                    // A tag that starts after the selection ends the walk. A tag exactly at
                    // selectionIndex is still skipped, so the result lands after tags sitting at
                    // that point. Example: "<b>ab</b>c" with index 2 skips "<b>" (3) and "</b>"
                    // (4) and returns 9, the index of "c".
                    if (htmlTagStartIndexInHtml > selectionIndex)
                    {
                        return selectionIndex + spaceToAdd;
                    }
                    else
                    {
                        spaceToAdd += htmlTagLength;
                    }
                    htmlCode = htmlCode.Substring(0, htmlTagStartIndexInHtml) + (isEntity ? " " : string.Empty) + htmlCode.Substring(htmlTagStartIndexInHtml + htmlTagLength);
                    if (isEntity)
                    {
                        // Example: with "a&amp;b" and selectionIndex 2, the entity adds 5 then
                        // loses 1, giving 6, the index of "b".
                        spaceToAdd -= 1;
                    }
                }
            }
            while (matchFound);

            // This is reached when no tags or entities remain, meaning every one of them lay at or
            // before the selection.
            return selectionIndex + spaceToAdd;
        }
    }
}
