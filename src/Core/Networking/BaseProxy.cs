/*
 * Subclasses call PostAsync, PostStringAsync or GetAsync, and each of these goes through
 * SendAsync. SendAsync resolves the path against the API address, adds the token that IUserService
 * supplies, and applies a timeout to each request. A published UserUnauthorized is handled in App,
 * which clears the credential and profile and then shows sign-in. Each helper disposes the
 * response before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BrideLor.Mobile.Helpers;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.Services.Abstracts;
using Newtonsoft.Json;
using PubSub.Extension;

namespace BrideLor.Mobile.Core.Networking
{
    /// <summary>
    /// Sends the app's requests to the API at Settings.ApiBaseUrl with the stored bearer token. A
    /// failed answer gives false, null or default; a connection failure throws to the caller.
    /// </summary>
    public abstract class BaseProxy
    {
        /// <summary>
        /// A single client is shared by every proxy. Its own timeout is switched off, so the
        /// cancellation source in SendAsync sets the limit for each request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>
        /// Used when a caller passes TimeSpan.Zero; for example, PostAsync(url, content, default,
        /// false) gets 30 seconds.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);
        private readonly IUserService _userService;

        protected BaseProxy(IUserService userService)
        {
            _userService = userService;
        }

        protected async Task<bool> PostAsync(string url, HttpContent content, TimeSpan timeout, bool isBackground)
        {
            using (var response = await SendAsync(HttpMethod.Post, url, content, timeout, isBackground).ConfigureAwait(false))
            {
                return response.IsSuccessStatusCode;
            }
        }

        protected async Task<string> PostStringAsync(string url, HttpContent content, TimeSpan timeout, bool isBackground)
        {
            using (var response = await SendAsync(HttpMethod.Post, url, content, timeout, isBackground).ConfigureAwait(false))
            {
                // The body is read only for a success status; any other status gives null without
                // reading it.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
            }
        }

        /// <summary>
        /// The parameters, when given, go in the query string.
        /// </summary>
        protected async Task<T> GetAsync<T>(string url, TimeSpan timeout, IDictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                // For parameters {page: 2, q: "a b"} the URL gains ?page=2&q=a%20b. A null value
                // becomes an empty value, and an empty dictionary adds only the ?.
                url += "?" + string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value) ?? "")));
            }

            using (var response = await SendAsync(HttpMethod.Get, url, null, timeout, false).ConfigureAwait(false))
            {
                // A non-success status gives default(T), which is null for reference types.
                return response.IsSuccessStatusCode
                    ? JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false))
                    : default(T);
            }
        }

        /// <summary>
        /// A 401 to a request that carried a token means the session has ended; it is published,
        /// except for background requests.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, HttpContent content, TimeSpan timeout, bool isBackground)
        {
            var request = new HttpRequestMessage(method, new Uri(new Uri(Settings.ApiBaseUrl), url)) { Content = content };
            // With no stored credential, or an empty token, the request is sent without an
            // Authorization header.
            var token = _userService.GetUserCredentials()?.Token;
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            using (var cancellation = new CancellationTokenSource(timeout == default(TimeSpan) ? DefaultTimeout : timeout))
            {
                var response = await Client.SendAsync(request, cancellation.Token).ConfigureAwait(false);
                // Because a token is required here, a 401 to a request sent without one is only
                // returned to the caller and is not published.
                if (response.StatusCode == HttpStatusCode.Unauthorized && !string.IsNullOrEmpty(token) && !isBackground)
                {
                    this.Publish(new UserUnauthorized());
                }
                // The caller owns the returned response. The cancellation source is disposed on
                // return, after SendAsync has buffered the body.
                return response;
            }
        }
    }
}
