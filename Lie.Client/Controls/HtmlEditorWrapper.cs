/*
 * Hosts a WpfHtmlEditor, fetched from HtmlEditorManager by key, inside a ContentControl template
 * part while IsActive is true, and removes it when IsActive turns false. OnApplyTemplate finds the
 * content host and six formatting buttons and throws if any is missing. It then attaches weak
 * PreviewMouseLeftButtonDown handlers that pass each click to the editor's ToolbarItemOverrider
 * and afterwards ask an attached HtmlEditorBehavior to update its bound values. While an editor is
 * hosted, its BodyHtml is two-way bound to Html after a short delay, and IsReadOnly chooses
 * between the editor's Markup and MarkupReadOnly modes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Lie.Client.Behaviors;
using Lie.Client.Tools;
using SpiceLogic.WpfHtmlEditor;
using SpiceLogic.HtmlEditorControl.Domain.BOs;
using SpiceLogic.HtmlEditorControl.FrameworkExtensions;
using System.Windows.Interactivity;

namespace Lie.Client.Controls
{
    [TemplatePart(Name = TEMPLATE_PART_CONTENT_HOST, Type = typeof(ContentControl))]
    [TemplatePart(Name = TEMPLATE_PART_BOLD_BUTTON, Type = typeof(Button))]
    public class HtmlEditorWrapper : Control, IEditorOwner, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Every one of these seven names must be in the control template, because OnApplyTemplate
        /// throws an InvalidOperationException for the first one it cannot find.
        /// </summary>
        private const string TEMPLATE_PART_BOLD_BUTTON = "PART_BoldButton";
        private const string TEMPLATE_PART_BULLET_BUTTON = "PART_BulletButton";
        private const string TEMPLATE_PART_CONTENT_HOST = "PART_ContentHost";
        private const string TEMPLATE_PART_ITALIC_BUTTON = "PART_ItalicButton";
        private const string TEMPLATE_PART_SUBSCRIPT_BUTTON = "PART_SubscriptButton";
        private const string TEMPLATE_PART_SUPERSCRIPT_BUTTON = "PART_SuperscriptButton";
        private const string TEMPLATE_PART_UNDERLINE_BUTTON = "PART_UnderlineButton";

        public static readonly DependencyProperty AreImageControlsAvailableProperty = DependencyProperty.Register(nameof(AreImageControlsAvailable), typeof(bool), typeof(HtmlEditorWrapper), new PropertyMetadata(false));
        /// <summary>
        /// Read only when an editor is activated and passed to HtmlEditorManager.GetEditor; with no
        /// change callback, a new key takes effect at the next activation.
        /// </summary>
        public static readonly DependencyProperty HtmlEditorKeyProperty = DependencyProperty.Register(nameof(HtmlEditorKey), typeof(string), typeof(HtmlEditorWrapper), new PropertyMetadata(null));
        /// <summary>
        /// Has no change callback of its own; it reaches the editor only through the binding that
        /// BindEditor sets.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(nameof(Html), typeof(string), typeof(HtmlEditorWrapper), new PropertyMetadata(null));
        /// <summary>
        /// The callback does nothing until the template has supplied contentControl, so
        /// OnApplyTemplate checks IsActive itself.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(HtmlEditorWrapper), new PropertyMetadata(false, OnIsActiveChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(HtmlEditorWrapper), new PropertyMetadata(false, OnIsReadOnlyChanged));

        private ButtonBase boldButton;
        private ButtonBase bulletButton;
        private ContentControl contentControl;
        private ButtonBase italicButton;
        private ButtonBase subscriptButton;
        private ButtonBase superScriptButton;
        private ButtonBase underlineButton;

        public bool AreImageControlsAvailable
        {
            get { return (bool)GetValue(AreImageControlsAvailableProperty); }
            set { SetValue(AreImageControlsAvailableProperty, value); }
        }

        /// <summary>
        /// Null before the template is applied and while inactive, because ReleaseEditor sets the
        /// host's content to null.
        /// </summary>
        public WpfHtmlEditor Editor => contentControl?.Content as WpfHtmlEditor;

        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        public string HtmlEditorKey
        {
            get { return (string)GetValue(HtmlEditorKeyProperty); }
            set { SetValue(HtmlEditorKeyProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public override void OnApplyTemplate()
        {
            contentControl = GetTemplateChild(TEMPLATE_PART_CONTENT_HOST) as ContentControl;
            if (contentControl == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_CONTENT_HOST}'");
            }

            boldButton = GetTemplateChild(TEMPLATE_PART_BOLD_BUTTON) as ButtonBase;
            if (boldButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_BOLD_BUTTON}'");
            }

            italicButton = GetTemplateChild(TEMPLATE_PART_ITALIC_BUTTON) as ButtonBase;
            if (italicButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_ITALIC_BUTTON}'");
            }

            underlineButton = GetTemplateChild(TEMPLATE_PART_UNDERLINE_BUTTON) as ButtonBase;
            if (underlineButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_UNDERLINE_BUTTON}'");
            }

            bulletButton = GetTemplateChild(TEMPLATE_PART_BULLET_BUTTON) as ButtonBase;
            if (bulletButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_BULLET_BUTTON}'");
            }

            superScriptButton = GetTemplateChild(TEMPLATE_PART_SUPERSCRIPT_BUTTON) as ButtonBase;
            if (superScriptButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_SUPERSCRIPT_BUTTON}'");
            }

            subscriptButton = GetTemplateChild(TEMPLATE_PART_SUBSCRIPT_BUTTON) as ButtonBase;
            if (subscriptButton == null)
            {
                throw new InvalidOperationException($"Das Template für den HtmlEditorWrapper enthält keinen '{TEMPLATE_PART_SUBSCRIPT_BUTTON}'");
            }

            // Setting e.Handled in the preview handlers stops the bubbling MouseLeftButtonDown
            // from reaching the button's own handling.
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(boldButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelayBoldButtonClick);
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(italicButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelayItalicButtonClick);
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(underlineButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelayUnderlineButtonClick);
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(bulletButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelayBulletButtonClick);
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(superScriptButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelaySuperscriptButtonClick);
            WeakEventManager<ButtonBase, MouseButtonEventArgs>.AddHandler(subscriptButton, nameof(ButtonBase.PreviewMouseLeftButtonDown), RelaySubscriptButtonClick);

            // If IsActive became true before the template existed, OnIsActiveChanged returned
            // early, so the editor is brought in here.
            if (IsActive)
            {
                ActivateEditor();
            }

            base.OnApplyTemplate();
        }

        public void ReleaseEditor()
        {
            // Needs an applied template, since contentControl is null before that. The binding is
            // cleared before the editor is removed, so later edits in that editor no longer reach
            // this Html.
            UnbindEditor(contentControl.Content as WpfHtmlEditor);
            contentControl.Content = null;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private static void OnIsActiveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            (dependencyObject as HtmlEditorWrapper)?.SetEditorContent((bool)args.NewValue);
        }

        private static void OnIsReadOnlyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var editor = obj as HtmlEditorWrapper;
            // When no editor is hosted, the mode is applied later by BindEditor from the current
            // IsReadOnly.
            if (editor?.Editor == null)
            {
                return;
            }

            bool isReadOnly = (bool)args.NewValue;
            // The mode change is queued, so the editor may be released before it runs; Editor is
            // therefore checked again inside.
            editor.Dispatcher?.BeginInvoke(new SpiceLogic.HtmlEditorControl.FrameworkExtensions.Action(() =>
            {
                if (editor.Editor == null)
                {
                    return;
                }

                editor.Editor.EditorMode = isReadOnly ? EditorModes.MarkupReadOnly : EditorModes.Markup;
            }));
        }

        private void ActivateEditor()
        {
            // The editor is placed in the host before binding, because BindEditor later compares
            // it against Editor.
            var wrapperEditor = HtmlEditorManager.GetEditor(this, HtmlEditorKey);
            contentControl.Content = wrapperEditor;
            BindEditor(wrapperEditor);
            // When activation comes through IsActive, SetEditorContent raises this notification a
            // second time.
            OnPropertyChanged(nameof(Editor));
        }

        /// <summary>
        /// ActivateEditor does not wait for this async void method, so the binding exists only
        /// about 100 ms after activation returns.
        /// </summary>
        private async void BindEditor([NotNull] WpfHtmlEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException(nameof(editor));
            }

            await Task.Delay(100); // otherwise dispatcher error when binding is set

            editor.Dispatcher.Invoke(
                () =>
                {
                    // Skips binding when the host changed during the delay. For example, if
                    // IsActive goes true and then false within 100 ms, Editor is null and the
                    // released editor stays unbound.
                    if (!ReferenceEquals(Editor, editor))
                    {
                        return;
                    }

                    // Delay = 500 holds back pushes from the editor into Html until edits have
                    // paused for 500 ms. Changes to Html flow to the editor without that delay.
                    Binding binding = new Binding(nameof(Html))
                    {
                        Mode = BindingMode.TwoWay,
                        Source = this,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                        Delay = 500,
                        BindsDirectlyToSource = true,
                        NotifyOnSourceUpdated = false
                    };

                    var expression = BindingOperations.SetBinding(editor, WpfHtmlEditor.BodyHtmlProperty, binding);
                    
                    // Set here as well, because OnIsReadOnlyChanged returns early while no editor
                    // is hosted.
                    editor.EditorMode = IsReadOnly ? EditorModes.MarkupReadOnly : EditorModes.Markup;
                    if (editor.ToolbarFooter != null)
                    {
                        editor.ToolbarFooter.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    // Pushes the current Html into BodyHtml right away instead of waiting for Html
                    // to change; any exception is discarded.
                    try
                    {
                        expression.UpdateTarget();
                    }
                    catch (Exception)
                    {
                    }
                });
        }

        /// <summary>
        /// Does nothing without an editor or an attached HtmlEditorBehavior. If more than one such
        /// behavior is attached, SingleOrDefault throws.
        /// </summary>
        private void OnFormatingButtonClicked()
        {
            var editor = Editor;
            if (editor == null)
            {
                return;
            }

            // Runs after the ToolbarItemOverrider call, so the behavior sees the formatting that
            // was just applied.
            var behavior = Interaction.GetBehaviors(editor)
                .OfType<HtmlEditorBehavior>().SingleOrDefault();

            behavior?.UpdateBoundValues();
        }

        /// <summary>
        /// Each relay handler follows the same pattern: it ignores the click without an editor,
        /// marks the event handled, forwards it to the matching ToolbarItemOverrider method, and
        /// then calls OnFormatingButtonClicked.
        /// </summary>
        private void RelayBoldButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            // Marked handled only when an editor is there to receive the click; otherwise the
            // button handles the press normally.
            e.Handled = true;
            Editor.ToolbarItemOverrider.OnBoldButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        /// <summary>
        /// The bullet button maps to the overrider's unordered-list action.
        /// </summary>
        private void RelayBulletButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            e.Handled = true;
            Editor.ToolbarItemOverrider.OnUnOrderedListButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        private void RelayItalicButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            e.Handled = true;
            Editor.ToolbarItemOverrider.OnItalicButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        /// <summary>
        /// Subscript and superscript are two handlers forwarding to separate overrider methods.
        /// </summary>
        private void RelaySubscriptButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            e.Handled = true;
            Editor.ToolbarItemOverrider.OnSubscriptButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        private void RelaySuperscriptButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            e.Handled = true;
            Editor.ToolbarItemOverrider.OnSuperScriptButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        private void RelayUnderlineButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (Editor == null)
            {
                return;
            }

            e.Handled = true;
            Editor.ToolbarItemOverrider.OnUnderlineButtonClicked(sender, e);
            OnFormatingButtonClicked();
        }

        /// <summary>
        /// Called from the IsActive callback; before the template is applied it returns without
        /// raising PropertyChanged.
        /// </summary>
        private void SetEditorContent(bool active)
        {
            if (contentControl == null)
            {
                return;
            }

            if (active)
            {
                ActivateEditor();
            }
            else
            {
                // Reached only with contentControl set, so ReleaseEditor's precondition holds
                // here.
                ReleaseEditor();
            }

            // Raised after releasing as well, so bindings to Editor see it become null.
            OnPropertyChanged(nameof(Editor));
        }

        /// <summary>
        /// Invoke runs synchronously on the editor's dispatcher, so the binding is cleared before
        /// ReleaseEditor removes the editor. A null editor, as when nothing is hosted, is skipped.
        /// </summary>
        private void UnbindEditor(WpfHtmlEditor editor)
        {
            editor?.Dispatcher.Invoke(
                () =>
                {
                    BindingOperations.ClearBinding(editor, WpfHtmlEditor.BodyHtmlProperty);
                });
        }
    }
}
