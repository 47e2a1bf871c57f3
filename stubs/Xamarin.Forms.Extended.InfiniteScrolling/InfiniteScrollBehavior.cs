// Stands in for Xamarin.Forms.Extended.InfiniteScrollBehavior: loads more when a ListView's last row appears.
using System.Collections;

namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(bindable);
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var source = ((ListView)sender).ItemsSource;
            if (source is IInfiniteScrollLoader loader && source is IList list && list.Count > 0
                && Equals(list[list.Count - 1], e.Item) && !loader.IsLoadingMore)
            {
                await loader.LoadMoreAsync();
            }
        }
    }
}
