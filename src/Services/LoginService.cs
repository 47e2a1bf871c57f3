/*
 * Handles sign-in, password change and sign-out. A successful login stores the credential, with
 * password and token, in Settings, saves the returned profile to the user repository and
 * identifies the user for analytics. A password change rewrites the stored credential, and logout
 * clears both stores. Login and Logout catch exceptions; ChangePassword does not.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrideLor.Mobile.Core.Security;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Database.Repos.Abstracts;
using BrideLor.Mobile.Helpers;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Services
{
    public class LoginService : ILoginService
    {
        private readonly ILoginProxy _loginProxy;
        private readonly IUserRepo _userRepo;
        private readonly IAnalyticsService _analyticsService;
        private readonly IUserDialogs _userDialogs;

        public LoginService(ILoginProxy loginProxy, IUserRepo userRepo, IAnalyticsService analyticsService, IUserDialogs userDialogs)
        {
            _loginProxy = loginProxy;
            _userRepo = userRepo;
            _analyticsService = analyticsService;
            _userDialogs = userDialogs;
        }

        public async Task<UserLoginResult> Login(string userName, string password)
        {
            try
            {
                var userToken = await _loginProxy.Login(userName, password).ConfigureAwait(false);
                // A null token means the API refused the credentials. This differs from an
                // exception, which produces the connection message.
                if (userToken == null)
                {
                    return new UserLoginResult(false, null, "Wrong email or password");
                }

                // The typed password is stored with the token; ChangePassword later replaces only
                // the password in this credential.
                Settings.Credential = new Credential(userName, password, userToken.Token);
                await _userRepo.SaveUserProfile(userToken.Profile).ConfigureAwait(false);
                await _analyticsService.Identify().ConfigureAwait(false);
                return new UserLoginResult(true, userToken.Profile, null);
            }
            catch (Exception exception)
            {
                Logger.Instance.WriteError("Exception while logging in", exception: exception);
                // Every exception, not only network errors, gets this connection message.
                return new UserLoginResult(false, null, "Unable to sign in, please check your connection");
            }
        }

        /// <summary>
        /// Asks for the new password; with force the prompt cannot be cancelled.
        /// </summary>
        public async Task<bool> ChangePassword(bool force = false)
        {
            var prompt = await _userDialogs.PromptAsync(new PromptConfig
            {
                Title = "Change Password",
                OkText = "Change",
                IsCancellable = !force,
                InputType = InputType.Password
            }).ConfigureAwait(false);
            // Cancelling, or entering only whitespace, returns false with no API call and no
            // alert.
            if (!prompt.Ok || string.IsNullOrWhiteSpace(prompt.Text))
            {
                return false;
            }

            // When the change is refused, the stored credential is left unchanged.
            if (!await _loginProxy.ChangePassword(prompt.Text).ConfigureAwait(false))
            {
                _userDialogs.Alert("Password was not changed, please try again");
                return false;
            }

            // Read back from Settings. With nothing stored, this is the empty default Credential,
            // and its email and token are carried over as they are.
            var credential = Settings.Credential;
            Settings.Credential = new Credential(credential.Email, prompt.Text, credential.Token);
            _userDialogs.Alert("Password changed");
            return true;
        }

        /// <summary>
        /// The stored credential and profile are removed even when the API cannot be told.
        /// </summary>
        public async Task<bool> Logout()
        {
            var result = false;
            try
            {
                // result stays false when this call throws.
                result = await _loginProxy.Logout().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Logger.Instance.WriteWarning("Exception while logging out", exception: exception);
            }

            // Assigning null removes the stored credential key rather than storing an empty value.
            Settings.Credential = null;
            await _userRepo.DeleteUserProfile().ConfigureAwait(false);
            return result;
        }
    }
}
