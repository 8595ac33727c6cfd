// Stand-in for MahApps.Metro's MetroWindow: a plain WPF window whose template (Themes/Generic.xaml) lays a dialog layer over its content.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    [TemplatePart(Name = PART_MetroDialogContainer, Type = typeof(Grid))]
    public class MetroWindow : Window
    {
        private const string PART_MetroDialogContainer = "PART_MetroDialogContainer";

        private Grid metroDialogContainer;

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            metroDialogContainer = GetTemplateChild(PART_MetroDialogContainer) as Grid;
        }

        /// <summary>
        /// Puts the dialog on top of the dialog layer, shows the layer and moves the keyboard focus into the dialog.
        /// </summary>
        internal void AddDialog(BaseMetroDialog dialog)
        {
            ApplyTemplate();
            if (metroDialogContainer == null)
            {
                throw new InvalidOperationException("The window's template holds no " + PART_MetroDialogContainer + ".");
            }
            if (metroDialogContainer.Children.Contains(dialog))
            {
                throw new InvalidOperationException("The dialog is already shown in this window.");
            }

            metroDialogContainer.Children.Add(dialog);
            metroDialogContainer.Visibility = Visibility.Visible;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => dialog.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))));
        }

        /// <summary>
        /// Takes the dialog off the dialog layer; the layer hides with its last dialog.
        /// </summary>
        internal void RemoveDialog(BaseMetroDialog dialog)
        {
            if (metroDialogContainer == null || !metroDialogContainer.Children.Contains(dialog))
            {
                throw new InvalidOperationException("The dialog is not shown in this window.");
            }

            metroDialogContainer.Children.Remove(dialog);
            if (metroDialogContainer.Children.Count == 0)
            {
                metroDialogContainer.Visibility = Visibility.Collapsed;
            }
        }
    }
}
