using System.Windows.Input;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.Main
{
    /// <summary>
    /// The binding context of the main page's job list: Model is the day's jobs, and the commands
    /// are the main page's toolbar items.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly ILoginService _loginService;

        public MainViewModel(JobsViewModel model, ILoginService loginService)
        {
            Model = model;
            _loginService = loginService;
        }

        public JobsViewModel Model { get; }

        public ICommand OpenSettings => new Command(async () => await NavigationService.NavigateToSettingsAsync());

        public ICommand ChangePassword => new Command(async () => await _loginService.ChangePassword());

        public ICommand Logout => new Command(async () =>
        {
            await _loginService.Logout();
            NavigationService.ShowLoginPage();
        });

        public override void OnAppearing()
        {
            Model.OnAppearing();
        }

        public override void OnDisappearing()
        {
            Model.OnDisappearing();
        }
    }
}
