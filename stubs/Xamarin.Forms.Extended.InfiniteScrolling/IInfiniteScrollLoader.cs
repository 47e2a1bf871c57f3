// Stands in for Xamarin.Forms.Extended.IInfiniteScrollLoader: a source that can load another page.
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public interface IInfiniteScrollLoader
    {
        bool IsLoadingMore { get; }

        Task LoadMoreAsync();
    }
}
