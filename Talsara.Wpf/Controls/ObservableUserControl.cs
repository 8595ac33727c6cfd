/*
 * Derived controls call OnPropertyChanged from a property setter with no argument, and the
 * compiler supplies that property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Talsara.Wpf.Controls
{
    /// <summary>
    /// UserControl that announces changes of its plain properties.
    /// </summary>
    public class ObservableUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copied to a local so the null check and the call see the same handler list.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
