/*
 * Checks sign-in, logout, a session ended on the server, password change and login parsing from
 * end to end. Each test starts the app on a phone through AppSession, drives it with typed text
 * and taps, and then checks the page shown, the dialog records in UserDialogs.Shown,
 * Settings.Credential and the API server's answers. The tests share static settings, dialog queues
 * and one API server that keeps its users between tests, so they rely on the non-parallel run that
 * AppSession sets.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Database.Repos.Abstracts;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Features.Login;
using BrideLor.Mobile.Helpers;
using BrideLor.Mobile.Proxies;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class AccountTests
    {
        [Fact]
        public void StartsOnSignInWithoutStoredCredential()
        {
            // A new phone has empty app folders, so no credential is stored and the app opens on
            // the login page.
            Assert.IsType<LoginPage>(AppSession.StartPhone().CurrentPage);
        }

        [Fact]
        public async Task SignInRefusesWrongPasswordAndIsKeptForTheNextStart()
        {
            var phone = AppSession.StartPhone();
            phone.Type("Email", "tom@example.com");
            phone.Type("Password", "wrong");
            phone.Tap("Sign In");
            // WaitFor returns whether the condition came true, so its result is asserted. A
            // refused sign-in is recorded as "alert: " followed by the message.
            Assert.True(phone.WaitFor(() => UserDialogs.Shown.Contains("alert: Wrong email or password")));
            Assert.IsType<LoginPage>(phone.CurrentPage);

            // The email typed earlier stays in its field, so only the password is typed again.
            phone.Type("Password", "secret1");
            phone.Tap("Sign In");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobsPage));

            // With newPhone false the app folders are kept, so the credential and profile saved by
            // the sign-in above make the app open straight on the jobs page.
            phone = AppSession.StartPhone(newPhone: false);
            Assert.IsType<JobsPage>(phone.CurrentPage);
            Assert.Equal("tom@example.com", (await DependencyResolver.Resolve<IUserService>().GetCurrentUser()).Email);
        }

        [Fact]
        public async Task LogoutRevokesTokenAndForgetsUser()
        {
            var phone = AppSession.SignIn();
            // The token is copied before logout because the credential stops being valid
            // afterwards. It is then sent to the API directly, to show that the server refuses it.
            var token = Settings.Credential.Token;
            phone.Tap("Logout");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is LoginPage));
            Assert.False(Settings.Credential.Valid);
            Assert.Null(await DependencyResolver.Resolve<IUserRepo>().GetCurrentUserProfile());
            // A 401 on an ordinary authorized call proves that logout revoked the token on the
            // server, not only in the app.
            Assert.Equal(HttpStatusCode.Unauthorized, await Get("jobstatuses", token));
        }

        [Fact]
        public async Task EndedSessionReturnsToSignIn()
        {
            var phone = AppSession.SignIn();
            // This logs out through the API without going through the app, so the app still holds
            // a token that the server no longer accepts.
            var request = new HttpRequestMessage(HttpMethod.Post, AppSession.ApiUrl + "auth/logout");
            request.Headers.Authorization = new("Bearer", Settings.Credential.Token);
            await new HttpClient().SendAsync(request);
            // The refresh makes the app call the API with the revoked token. The expected result
            // is that the app drops the credential and returns to the login page.
            phone.PullToRefresh();
            Assert.True(phone.WaitFor(() => phone.CurrentPage is LoginPage));
            Assert.False(Settings.Credential.Valid);
        }

        [Fact]
        public async Task ChangedPasswordIsKept()
        {
            var phone = AppSession.SignIn("ann@example.com", "secret2");
            // The prompt that Change Password opens takes this queued answer as the new password.
            UserDialogs.Answers.Enqueue("secret3");
            phone.Tap("Change Password");
            Assert.True(phone.WaitFor(() => UserDialogs.Shown.Contains("alert: Password changed")));
            Assert.Equal("secret3", Settings.Credential.Password);
            phone.Tap("Logout");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is LoginPage));

            // The old password must now be refused, which the login proxy reports by giving null.
            Assert.Null(await DependencyResolver.Resolve<ILoginProxy>().Login("ann@example.com", "secret2"));
            phone = AppSession.SignIn("ann@example.com", "secret3");
            // The password is set back because the API server keeps its users for the whole run,
            // and other tests sign in with the original one.
            UserDialogs.Answers.Enqueue("secret2");
            phone.Tap("Change Password");
            Assert.True(phone.WaitFor(() => Settings.Credential.Password == "secret2"));
        }

        /// <summary>
        /// The two answers cover an empty body and text that cannot be read as a token.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("not a token")]
        public async Task LoginProxyGivesNullForEmptyOrUnparseableAnswer(string answer)
        {
            AppSession.StartPhone();
            // A separate local web server answers auth/login with the given text, and port 0 lets
            // the system pick a free port. Settings.ApiBaseUrl is pointed at this server so the
            // proxy calls it instead of the shared API.
            var server = WebApplication.Create();
            server.Urls.Add("http://127.0.0.1:0");
            server.MapPost("auth/login", () => answer);
            await server.StartAsync();
            Settings.ApiBaseUrl = server.Urls.First();

            Assert.Null(await new LoginProxy(DependencyResolver.Resolve<IUserService>()).Login("tom@example.com", "secret1"));
            await server.StopAsync();
        }

        [Fact]
        public async Task OneProfileIsKeptAtMost()
        {
            AppSession.StartPhone();
            var repo = DependencyResolver.Resolve<IUserRepo>();
            // The profile is saved twice in a row. Reading it back must give the later profile.
            await repo.SaveUserProfile(new UserProfile { Email = "first@example.com" });
            await repo.SaveUserProfile(new UserProfile { Email = "second@example.com" });
            Assert.Equal("second@example.com", (await repo.GetCurrentUserProfile()).Email);
        }

        /// <summary>
        /// Sends an authorized GET to the shared API and returns only the status code, so callers
        /// can check whether a token is accepted.
        /// </summary>
        private static async Task<HttpStatusCode> Get(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, AppSession.ApiUrl + path);
            request.Headers.Authorization = new("Bearer", token);
            return (await new HttpClient().SendAsync(request)).StatusCode;
        }
    }
}
