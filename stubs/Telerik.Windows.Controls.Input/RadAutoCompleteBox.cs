// Stand-in for Telerik UI for WPF's RadAutoCompleteBox: a search box over ItemsSource that lists the items its
// FilteringBehavior finds for the typed text; the one picked from the list is SelectedItem.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadAutoCompleteBox : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteBox), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadAutoCompleteBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadAutoCompleteBox)d).matches.SelectedItem = e.NewValue));

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(nameof(DisplayMemberPath), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null, (d, e) => ((RadAutoCompleteBox)d).matches.DisplayMemberPath = (string)e.NewValue));

        public static readonly DependencyProperty TextSearchPathProperty = DependencyProperty.Register(nameof(TextSearchPath), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty FilteringBehaviorProperty = DependencyProperty.Register(nameof(FilteringBehavior), typeof(FilteringBehavior), typeof(RadAutoCompleteBox), new PropertyMetadata(null, (d, e) => ((RadAutoCompleteBox)d).Filter()));

        private readonly TextBox searchBox = new TextBox();

        /// <summary>
        /// Matches appear in a list that is always shown under the search box, whereas Telerik's
        /// box shows them in a drop-down popup.
        /// </summary>
        private readonly ListBox matches = new ListBox { MaxHeight = 160 };

        public RadAutoCompleteBox()
        {
            this.searchBox.TextChanged += (s, e) => this.Filter();
            this.matches.SelectionChanged += (s, e) => this.SelectedItem = this.matches.SelectedItem;
            var panel = new DockPanel();
            DockPanel.SetDock(this.searchBox, Dock.Top);
            panel.Children.Add(this.searchBox);
            panel.Children.Add(this.matches);
            this.Content = panel;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public string TextSearchPath
        {
            get { return (string)GetValue(TextSearchPathProperty); }
            set { SetValue(TextSearchPathProperty, value); }
        }

        public FilteringBehavior FilteringBehavior
        {
            get { return (FilteringBehavior)GetValue(FilteringBehaviorProperty); }
            set { SetValue(FilteringBehaviorProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            if (e.OldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= box.OnItemsChanged;
            }
            if (e.NewValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)e.NewValue).CollectionChanged += box.OnItemsChanged;
            }
            box.Filter();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Filter();
        }

        /// <summary>
        /// Lists the items the filtering behavior finds for the typed text (none without items or behavior).
        /// </summary>
        private void Filter()
        {
            var items = this.ItemsSource?.Cast<object>().ToList();
            // The search mode is fixed at Contains and no items are escaped, whereas Telerik's box
            // passes its TextSearchMode property and, in multiple selection, the items already
            // selected.
            this.matches.ItemsSource = items == null ? null : this.FilteringBehavior?.FindMatchingItems(this.searchBox.Text, items, Enumerable.Empty<object>(), this.TextSearchPath, TextSearchMode.Contains).ToList();
        }
    }
}
