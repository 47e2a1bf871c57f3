/*
 * Moves between the app's pages. ShowLoginPage and ShowMainPage replace
 * Application.Current.MainPage. Every other call resolves a view model, sets its inputs, binds it
 * to a new page and pushes that page onto the current navigation stack.
 */
using System.Threading.Tasks;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Features.JobDetails;
using BrideLor.Mobile.Features.JobSearch;
using BrideLor.Mobile.Features.Login;
using BrideLor.Mobile.Features.Main;
using BrideLor.Mobile.Features.Settings;
using Xamarin.Forms;

namespace BrideLor.Mobile.UI
{
    /// <summary>
    /// Creates each page with its view model as binding context and pushes it on the main page's
    /// navigation.
    /// </summary>
    public class NavigationService
    {
        private static INavigation Navigation
        {
            get
            {
                var mainPage = Application.Current.MainPage;
                // Under the main flyout page, pushes go to its Detail, the navigation page around
                // the jobs page. With any other root, the root page's own navigation is used.
                return ((mainPage as FlyoutPage)?.Detail ?? mainPage).Navigation;
            }
        }

        public Task NavigateBackAsync()
        {
            return Navigation.PopAsync();
        }

        public Task NavigateToSearchResultsPageAsync(Filters filters)
        {
            var viewModel = DependencyResolver.Resolve<JobSearchViewModel>();
            // Null filter values become empty strings before they reach the search view model.
            viewModel.SearchText = filters.SearchTerm ?? "";
            viewModel.Status = filters.Status ?? "";
            return PushAsync(new JobSearchPage(), viewModel);
        }

        public Task NavigateToJobDetailsAsync(JobDetailsViewModel viewModel)
        {
            return PushAsync(new JobDetailsPage(), viewModel);
        }

        public Task NavigateToJobNoteAsync(int jobId)
        {
            var viewModel = DependencyResolver.Resolve<JobNoteViewModel>();
            viewModel.JobId = jobId;
            return PushAsync(new JobNotePage(), viewModel);
        }

        public Task NavigateToSignJobAsync(int jobNumber)
        {
            var viewModel = DependencyResolver.Resolve<SignJobViewModel>();
            viewModel.JobNumber = jobNumber;
            return PushAsync(new SignJobPage(), viewModel);
        }

        public Task NavigateToSettingsAsync()
        {
            return PushAsync(new SettingsPage(), DependencyResolver.Resolve<SettingsViewModel>());
        }

        public void ShowLoginPage()
        {
            // Replacing the root page discards the whole navigation stack, including any pushed
            // pages.
            Application.Current.MainPage = new LoginPage { BindingContext = DependencyResolver.Resolve<LoginViewModel>() };
        }

        public void ShowMainPage()
        {
            Application.Current.MainPage = new MainPage(DependencyResolver.Resolve<MainViewModel>());
        }

        private static Task PushAsync(Page page, object viewModel)
        {
            // The view model is bound before the push, so BasePage's OnAppearing already finds it
            // when the page appears.
            page.BindingContext = viewModel;
            return Navigation.PushAsync(page);
        }
    }
}
