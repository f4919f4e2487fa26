/*
 * Wraps a ListView with a title label and an empty-list message. A new ItemSource goes through
 * SetSource: an IUpdatableList is bound through its Items property and watched through
 * ItemsUpdated, while anything else is used directly as an IEnumerable. ShowMessageIfEmpty toggles
 * the message after each source change or update, and List_OnItemAppearing raises LoadMoreItems
 * when the Trigger item comes into view while the source is not loading and has more data.
 */
using System;
using System.Collections;
using System.Linq;
using LannoTix.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    /// <summary>
    /// A titled list showing Message when it is empty. ItemSource is a list, or an
    /// UpdatableList whose next page is asked through LoadMoreItems when its Trigger item appears.
    /// ItemTemplate may give a cell or a view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomList
    {
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(object), typeof(CustomList),
                propertyChanged: (b, o, n) => ((CustomList)b).SetSource(o, n));

        public event Action LoadMoreItems;

        private string _title;
        private string _message;
        private DataTemplate _itemTemplate;

        public CustomList()
        {
            InitializeComponent();
        }

        public ListView InnerListView => List;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                TitleLabel.Text = value;
                // The title label is hidden when the title is null or empty.
                TitleLabel.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                MessageLabel.Text = value;
            }
        }

        public object ItemSource
        {
            get => GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                // Each template result is wrapped so one that yields a View is placed in a
                // ViewCell, as ListView needs cells, while one that already yields a Cell is used
                // as is.
                List.ItemTemplate = value == null ? null : new DataTemplate(() =>
                {
                    var content = value.CreateContent();
                    return content as Cell ?? new ViewCell { View = (View)content };
                });
            }
        }

        public void DisableSelection()
        {
            List.SelectionMode = ListViewSelectionMode.None;
        }

        private void SetSource(object oldSource, object newSource)
        {
            if (oldSource is IUpdatableList oldList)
            {
                // Unsubscribing means updates of a replaced source no longer change the message.
                oldList.ItemsUpdated -= ShowMessageIfEmpty;
            }

            // The binding left by a previous updatable source is removed first, so it no longer
            // feeds the ListView.
            List.RemoveBinding(ListView.ItemsSourceProperty);
            if (newSource is IUpdatableList updatable)
            {
                updatable.ItemsUpdated += ShowMessageIfEmpty;
                List.SetBinding(ListView.ItemsSourceProperty, new Binding("Items", source: updatable));
            }
            else
            {
                List.ItemsSource = newSource as IEnumerable;
            }

            ShowMessageIfEmpty();
        }

        private void ShowMessageIfEmpty()
        {
            var source = ItemSource;
            // An updatable source gives its own Count, other enumerables are counted item by item,
            // and a null or non-enumerable source counts as 0, which shows the message.
            var count = source is IUpdatableList updatable ? updatable.Count : (source as IEnumerable)?.Cast<object>().Count() ?? 0;
            MessageLabel.IsVisible = count == 0;
        }

        private void List_OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The IsLoading and NoMoreData checks stop repeated requests while a page is loading
            // and after the last page.
            if (ItemSource is IUpdatableList list && !list.IsLoading && !list.NoMoreData && Equals(e.Item, list.Trigger))
            {
                LoadMoreItems?.Invoke();
            }
        }
    }
}
