// Stands in for Xamarin.Forms.Extended.InfiniteScrollCollection<T>: a collection that appends pages from OnLoadMore.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        public Func<bool> OnCanLoadMore { get; set; }

        public bool IsLoadingMore { get; private set; }

        public async Task LoadMoreAsync()
        {
            if (IsLoadingMore || OnLoadMore == null || OnCanLoadMore?.Invoke() == false)
            {
                return;
            }

            IsLoadingMore = true;
            try
            {
                // Stays on the caller's context: adding raises CollectionChanged for the UI.
                var items = await OnLoadMore();
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        Add(item);
                    }
                }
            }
            finally
            {
                IsLoadingMore = false;
            }
        }
    }
}
