using BrideLor.Mobile.Core.DI;
using Xamarin.Forms;

namespace BrideLor.Mobile.UI
{
    /// <summary>
    /// Tells the page's view model when the page appears and disappears.
    /// </summary>
    public class BasePage : ContentPage
    {
        public NavigationService NavigationService => DependencyResolver.Resolve<NavigationService>();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ViewModelBase)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModelBase)?.OnDisappearing();
        }
    }
}
