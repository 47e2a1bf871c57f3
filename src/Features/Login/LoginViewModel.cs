/*
 * Backs the sign-in form. The SignIn command passes the bound Email and Password to the login
 * service while a loading indicator shows. It then either makes the main page the app's root or
 * shows the returned error message in an alert.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.Login
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly ILoginService _loginService;
        private readonly IUserDialogs _userDialogs;
        private string _email;
        private string _password;

        public LoginViewModel(ILoginService loginService, IUserDialogs userDialogs)
        {
            _loginService = loginService;
            _userDialogs = userDialogs;
        }

        public string Email
        {
            get => _email;
            set => SetPropertyValue(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetPropertyValue(ref _password, value);
        }

        public ICommand SignIn => new Command(async () =>
        {
            _userDialogs.ShowLoading("Signing in");
            // The LoginService shown turns its exceptions into a failed result, so this await
            // returns and the indicator is hidden in both cases.
            var result = await _loginService.Login(Email, Password);
            _userDialogs.HideLoading();
            if (result.IsSuccessful)
            {
                NavigationService.ShowMainPage();
            }
            else
            {
                _userDialogs.Alert(result.ErrorMessage);
            }
        });
    }
}
