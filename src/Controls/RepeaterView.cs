/*
 * Builds one child view per item by instantiating ItemTemplate and setting the item as that view's
 * BindingContext. Setting ItemsSource or ItemTemplate, or a change event from an observable
 * source, clears all children and builds every one of them again.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BrideLor.Mobile.Controls
{
    /// <summary>
    /// A StackLayout with one child made from ItemTemplate for each item of ItemsSource, made
    /// again whenever the collection changes.
    /// </summary>
    public class RepeaterView<T> : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable<T>), typeof(RepeaterView<T>),
            propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView<T>)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView<T>),
            propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView<T>)bindable).Populate());

        public IEnumerable<T> ItemsSource
        {
            get => (IEnumerable<T>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Moves the change subscription from the old collection to the new one, so an earlier
        /// collection no longer rebuilds this view; a source that raises no change events is shown
        /// once, as it is at that moment.
        /// </summary>
        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            Populate();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        private void Populate()
        {
            // Clearing first means a null ItemsSource or ItemTemplate leaves the layout empty
            // instead of keeping children from an earlier build.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                // A template may produce a plain View, or a ViewCell whose View is used.
                var view = content as View ?? ((ViewCell)content).View;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
