/*
 * Fills a stack with one view per item of its source, each made from the item template and bound
 * to its item. Changing the source or the template, or a CollectionChanged from the current
 * source, all lead to Rebuild, which removes every child and builds them all again; no change is
 * applied item by item. OnItemsSourceChanged moves the CollectionChanged handler from the old
 * source to the new one, so only the current source can trigger rebuilds.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.BindableLayouts
{
    /// <summary>
    /// A stack of one view per item of ItemsSource, made from ItemTemplate (a view, or a cell whose
    /// view is taken); rebuilt when the source or its collection changes.
    /// </summary>
    public class BindableStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableStackLayout),
            propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(BindableStackLayout),
            propertyChanged: (b, o, n) => ((BindableStackLayout)b).Rebuild());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (BindableStackLayout)bindable;
            // Unhooking the old collection stops it from rebuilding this layout after it has been
            // replaced.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= layout.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += layout.OnCollectionChanged;
            layout.Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            // Clearing before the null checks means a null source or template leaves the stack
            // empty rather than showing views of a previous source.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                // A DataTemplateSelector picks a template for each item; a plain DataTemplate is
                // used for every item.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                // Content that is a ViewCell gives its View; any other content is cast to View,
                // and the cast throws for content that is neither.
                var view = content is ViewCell cell ? cell.View : (View)content;
                // Each view gets its item as binding context, so bindings in the template read
                // that item's properties.
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
