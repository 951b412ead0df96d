// Stand-in for Xam.Plugin.TabView, written from the app's calls (not the plug-in's source).
// Keeps the tab items and shows the selected tab's content; no tab header strip is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;

namespace Xam.Plugin.TabView
{
    /// <summary>
    /// The selected tab's view is put into the control's own Content again whenever
    /// SelectedTabIndex changes, ItemSource is replaced, tabs are added or removed, or a tab's
    /// Content changes, because the control subscribes to the collection and to each tab's
    /// PropertyChanged; an index outside the list, including any index on an empty list, leaves the
    /// previously shown view in place.
    /// </summary>
    public class TabItem : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabItem), null);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(TabItem), null);

        public static readonly BindableProperty HeaderIconProperty =
            BindableProperty.Create(nameof(HeaderIcon), typeof(ImageSource), typeof(TabItem), null);

        public TabItem(string headerText, View content, ImageSource headerIcon = null)
        {
            HeaderText = headerText;
            Content = content;
            HeaderIcon = headerIcon;
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public ImageSource HeaderIcon
        {
            get => (ImageSource)GetValue(HeaderIconProperty);
            set => SetValue(HeaderIconProperty, value);
        }
    }

    public class TabViewControl : ContentView
    {
        public static readonly BindableProperty SelectedTabIndexProperty =
            BindableProperty.Create(nameof(SelectedTabIndex), typeof(int), typeof(TabViewControl), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((TabViewControl)bindable).ShowSelected());

        private ObservableCollection<TabItem> itemSource;

        public TabViewControl(IList<TabItem> tabItems, int selectedTabIndex = 0)
        {
            ItemSource = new ObservableCollection<TabItem>(tabItems ?? new List<TabItem>());
            SelectedTabIndex = selectedTabIndex;
            ShowSelected();
        }

        public ObservableCollection<TabItem> ItemSource
        {
            get => itemSource;
            set
            {
                if (itemSource != null)
                {
                    itemSource.CollectionChanged -= OnItemsChanged;
                    Track(itemSource, false);
                }
                itemSource = value;
                if (itemSource != null)
                {
                    itemSource.CollectionChanged += OnItemsChanged;
                    Track(itemSource, true);
                }
                ShowSelected();
            }
        }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                Track(e.OldItems, false);
            }
            if (e.NewItems != null)
            {
                Track(e.NewItems, true);
            }
            ShowSelected();
        }

        // Follows each tab's Content, since XAML may set it after the tab is added.
        private void Track(IEnumerable items, bool follow)
        {
            foreach (TabItem item in items)
            {
                item.PropertyChanged -= OnItemPropertyChanged;
                if (follow)
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TabItem.ContentProperty.PropertyName)
            {
                ShowSelected();
            }
        }

        // Shows the selected tab's content when the index is valid.
        private void ShowSelected()
        {
            int index = SelectedTabIndex;
            if (itemSource != null && index >= 0 && index < itemSource.Count)
            {
                View content = itemSource[index].Content;
                if (!ReferenceEquals(Content, content))
                {
                    Content = content;
                }
            }
        }
    }
}
