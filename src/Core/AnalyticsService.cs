/*
 * Sends user analytics to Mixpanel through a client built once in the constructor. Each public
 * method awaits the current user from the user service, then builds a property set from the
 * profile, the platform, the installed app version and a device description. Identify sets profile
 * properties once per person and records a "Logging In" event. Track and Screen merge the caller's
 * properties with the built set before sending, and Screen prefixes the event name with "Viewed ".
 * Failures in all three are caught and written to the shared logger, not rethrown.
 */
using BrideLor.Mobile.Services.Abstracts;
using Mixpanel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BrideLor.Mobile.Core.SystemServices;
using Plugin.LatestVersion;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLor.Mobile.Core
{
    public class AnalyticsService : IAnalyticsService
    {
        private readonly MixpanelClient _client;
        private readonly IUserService _userService;

        public AnalyticsService(IUserService userService)
        {
            _userService = userService;
            // The config uses Json.NET for serialization and supplies its own POST function, which
            // the client calls with a URL and a string body.
            _client = new MixpanelClient("YOUR_MIXPANEL_TOKEN", new MixpanelConfig
            {
                SerializeJsonFn = JsonConvert.SerializeObject,
                HttpPostFn = (url, content) =>
                            {
                                // Automatic decompression lets gzip or deflate responses be read
                                // as plain content, matching the Accept-Encoding header added
                                // below.
                                var handler = new HttpClientHandler
                                {
                                    AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
                                };
                                var uri = new Uri(url);
                                var http = new HttpClient(handler)
                                {
                                    BaseAddress = uri,
                                    Timeout = TimeSpan.FromSeconds(10)
                                };
                                http.DefaultRequestHeaders.Add("Accept-Encoding", "gzip,deflate");
                                // The request posts to the full URL passed in, so BaseAddress does
                                // not alter it; new Uri(url) throws on a relative URL. The content
                                // is sent as a UTF-8 form-urlencoded body.
                                var req = new HttpRequestMessage(HttpMethod.Post, uri)
                                {
                                    Content = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded")
                                };
                                // The send is started but not awaited, so the function reports
                                // true to the client at once whatever the HTTP outcome; the 10
                                // second timeout bounds the request itself.
                                http.SendAsync(req).ConfigureAwait(false);
                                return true;
                            }
            });
        }

        /// <summary>
        /// Awaits the current user, sets profile properties that Mixpanel keeps only when not
        /// already present, then logs a login event carrying the same properties.
        /// </summary>
        public async Task Identify()
        {
            try
            {

                var user = await _userService.GetCurrentUser().ConfigureAwait(false);
                // The distinct id joins tenant and user id with a hyphen, e.g. tenant 7 and user
                // 42 give "7-42"; Track and Screen build it the same way, so their events attach
                // to the same profile.
                var id = user.TenantId + "-" + user.UserId;
                var user_properties = new
                {
                    email = user.Email,
                    firstname = user.FirstName,
                    lastname = user.LastName,
                    displayname = user.FirstName + ' ' + user.LastName,
                    phone = user.Phone,
                    tenantid = user.TenantId,
                    referralType = "xamarin",
                    referralName = user.Source,
                    referralUrl = user.ReferrerUrl,
                    platform = Device.RuntimePlatform,
                    mobileAppVersion = CrossLatestVersion.Current.InstalledVersionNumber,
                    group_TENANTID = user.TenantId,
                    _group_USERID = user.UserId,
                    _group_EMAIL_DOMAIN = user.Email?.Split('@').Last(),
                    _group_NAME = user.CompanyName,
                    group_COMPANY_NAME = user.CompanyName,
                    _group_PERSISTENT_PROPERTIES = DeviceInfo.Model + " (" + DeviceInfo.Manufacturer + ") [" + DeviceInfo.VersionString + "]"
                };
                _client.PeopleSetOnce(id, user_properties);

                _client.Track("Logging In", id, user_properties);
            }
            catch (Exception e)
            {
                // Any failure, including a null user from the service, ends here and is logged as
                // a warning, whereas Track logs an error.
                Logger.Instance.WriteWarning("Exception while identifying user to mixpanel", exception: e);
            }
        }

        /// <summary>
        /// Callers cannot await this async void method, so all exceptions are handled by the catch
        /// inside it.
        /// </summary>
        public async void Track(string eventName, object properties = null)
        {
            try
            {
                var user = await _userService.GetCurrentUser().ConfigureAwait(false);
                var id = user.TenantId + "-" + user.UserId;
                var properties_enhanced = new
                {
                    platform = Device.RuntimePlatform,
                    mobileAppVersion = CrossLatestVersion.Current.InstalledVersionNumber,
                    email = user.Email,
                    firstname = user.FirstName,
                    lastname = user.LastName,
                    displayname = user.FirstName + ' ' + user.LastName,
                    phone = user.Phone,
                    tenantid = user.TenantId,
                    referralType = "xamarin",
                    referralName = user.Source,
                    referralUrl = user.ReferrerUrl,
                    group_TENANTID = user.TenantId,
                    _group_USERID = user.UserId,
                    _group_EMAIL_DOMAIN = user.Email?.Split('@').Last(),
                    _group_NAME = user.CompanyName,
                    group_COMPANY_NAME = user.CompanyName,
                    _group_PERSISTENT_PROPERTIES = DeviceInfo.Model + " (" + DeviceInfo.Manufacturer + ") [" + DeviceInfo.VersionString + "]"
                };
                // Caller properties are copied first and these after, so on a name clash the
                // user-derived value wins; with no caller properties this anonymous object is sent
                // unchanged.
                var properties_merged = Merge(properties, properties_enhanced);

                _client.Track(eventName, id, properties_merged);
            }
            catch (Exception e)
            {
                Logger.Instance.WriteError("Exception while tracking user action to mixpanel", exception: e);
            }
        }

        /// <summary>
        /// Records a screen view as an event named "Viewed " plus the screen name, e.g. "Viewed
        /// Home".
        /// </summary>
        public async void Screen(string screenName, object properties = null)
        {
            try
            {
                var user = await _userService.GetCurrentUser().ConfigureAwait(false);
                var id = user.TenantId + "-" + user.UserId;
                // Unlike Track's set, this one also carries _group_PLATFORM.
                var properties_enhanced = new
                {
                    platform = Device.RuntimePlatform,
                    mobileAppVersion = CrossLatestVersion.Current.InstalledVersionNumber,
                    email = user.Email,
                    firstname = user.FirstName,
                    lastname = user.LastName,
                    displayname = user.FirstName + ' ' + user.LastName,
                    phone = user.Phone,
                    tenantid = user.TenantId,
                    referralType = "xamarin",
                    referralName = user.Source,
                    referralUrl = user.ReferrerUrl,
                    _group_PLATFORM = Device.RuntimePlatform,
                    group_TENANTID = user.TenantId,
                    _group_USERID = user.UserId,
                    _group_EMAIL_DOMAIN = user.Email?.Split('@').Last(),
                    _group_NAME = user.CompanyName,
                    group_COMPANY_NAME = user.CompanyName,
                    _group_PERSISTENT_PROPERTIES = DeviceInfo.Model + " (" + DeviceInfo.Manufacturer + ") [" + DeviceInfo.VersionString + "]"
                };
                var properties_merged = Merge(properties, properties_enhanced);
                _client.Track("Viewed " + screenName, id, properties_merged);
            }
            catch (Exception e)
            {
                Logger.Instance.WriteWarning("Exception while tracking page visit user to mixpanel", exception: e);
            }
        }

        /// <summary>
        /// Flattens two objects into one ExpandoObject by reading each runtime property through
        /// reflection, which lets anonymous objects be combined; values from item2 overwrite
        /// same-named values from item1.
        /// </summary>
        private dynamic Merge(object item1, object item2)
        {
            // If either side is null the other is returned as it is, not copied; both null gives
            // an empty ExpandoObject.
            if (item1 == null || item2 == null)
            {
                return item1 ?? item2 ?? new ExpandoObject();
            }

            dynamic expando = new ExpandoObject();
            var result = expando as IDictionary<string, object>;

            // GetRuntimeProperties also returns inherited, non-public and static properties, so
            // all of them are copied.
            foreach (PropertyInfo fi in item1.GetType().GetRuntimeProperties())
            {
                result[fi.Name] = fi.GetValue(item1, null);
            }
            foreach (PropertyInfo fi in item2.GetType().GetRuntimeProperties())
            {
                result[fi.Name] = fi.GetValue(item2, null);
            }

            return result;
        }
    }
}
