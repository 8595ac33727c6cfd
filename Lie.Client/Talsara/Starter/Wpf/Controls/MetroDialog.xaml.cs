using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Talsara.Starter.Wpf.Controls
{
    /// <summary>
    /// A Metro dialog based on <see cref="BaseMetroDialog"/>.
    /// </summary>
    public partial class MetroDialog : BaseMetroDialog
    {
        public MetroDialog()
        {
            // Loads the dialog's XAML, which adds no content of its own.
            InitializeComponent();
        }
    }
}
