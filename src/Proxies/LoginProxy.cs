/*
 * Account calls over the shared base proxy: login posts a JSON user name and password and turns
 * the reply text into a UserToken, while password change and logout post and return PostAsync's
 * bool.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrideLor.Mobile.Core.Networking;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Proxies
{
    public class LoginProxy : BaseProxy, ILoginProxy
    {
        public LoginProxy(IUserService userService) : base(userService)
        {
        }

        public async Task<UserToken> Login(string userName, string password)
        {
            string apiUrl = "auth/login";

            var loginUser = new { UserName = userName, Password = password };

            string jsonMessage = JsonConvert.SerializeObject(loginUser);

            var stringContent = new StringContent(jsonMessage, Encoding.UTF8, "application/json");

            // The raw reply text is fetched first, so an empty reply can be told apart from one
            // that cannot be parsed.
            string stringResult = await this.PostStringAsync(apiUrl, stringContent, default(TimeSpan), false).ConfigureAwait(false);
            // Only deserialization is guarded; exceptions thrown by PostStringAsync are not caught
            // here.
            try
            {
                // A null or empty reply yields null without trying to parse it.
                return string.IsNullOrEmpty(stringResult) ? null : JsonConvert.DeserializeObject<UserToken>(stringResult);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteError("Exceptoin while logging in",exception:ex);
                // A parse failure also returns null, so callers see the same result as for an
                // empty reply.
                return null;
            }
        }

        public async Task<bool> ChangePassword(string password)
        {
            string apiUrl = "changepassword";

            var passwordChange = new { Password = password };

            string jsonMessage = JsonConvert.SerializeObject(passwordChange);

            var stringContent = new StringContent(jsonMessage, Encoding.UTF8, "application/json");
            return await this.PostAsync(apiUrl, stringContent, default(TimeSpan), false).ConfigureAwait(false);
        }

        public async Task<bool> Logout()
        {
            string apiUrl = "auth/logout";

            // Posts with no body; the path alone identifies the request.
            return await this.PostAsync(apiUrl, null, default(TimeSpan), false).ConfigureAwait(false);
        }
    }
}
