/*
 * Builds the app's main screen after sign-in. The jobs page, bound to MainViewModel, sits inside a
 * navigation page as the detail, with settings, password and logout commands as secondary toolbar
 * items. The job filters page, with its own resolved view model, is the flyout.
 */
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Features.JobSearch;
using BrideLor.Mobile.Messages;
using PubSub.Extension;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.Main
{
    /// <summary>
    /// The main menu (job search) as the flyout, and the day's jobs in a navigation page as the
    /// detail.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        public MainPage(MainViewModel viewModel)
        {
            var jobsPage = new JobsPage { Title = "Jobs", BindingContext = viewModel };
            jobsPage.ToolbarItems.Add(new ToolbarItem { Text = "Settings", Order = ToolbarItemOrder.Secondary, Command = viewModel.OpenSettings });
            jobsPage.ToolbarItems.Add(new ToolbarItem { Text = "Change Password", Order = ToolbarItemOrder.Secondary, Command = viewModel.ChangePassword });
            jobsPage.ToolbarItems.Add(new ToolbarItem { Text = "Logout", Order = ToolbarItemOrder.Secondary, Command = viewModel.Logout });

            Flyout = new JobFiltersPage { Title = "Menu", BindingContext = DependencyResolver.Resolve<JobFiltersViewModel>() };
            // NavigationService pushes later pages onto this navigation page, which it finds as
            // the flyout page's Detail.
            Detail = new NavigationPage(jobsPage);

            // A CloseMainMenuMessage published from anywhere hides the flyout by clearing
            // IsPresented.
            this.Subscribe<CloseMainMenuMessage>(m => IsPresented = false);
        }
    }
}
