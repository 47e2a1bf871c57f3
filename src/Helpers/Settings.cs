/*
 * Reads and writes the app's settings through Xamarin.Essentials Preferences. Each setting is
 * stored under its property name as the key, and a default is returned when nothing is stored. The
 * credential is kept as a JSON string.
 */
using BrideLor.Mobile.Core.Security;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BrideLor.Mobile.Helpers
{
    /// <summary>
    /// The app's settings, kept in the phone's preferences.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Keys are the nameof strings, so renaming a property leaves earlier stored values
        /// unreachable.
        /// </summary>
        public static bool EnableBackgroundLocation
        {
            get => Preferences.Get(nameof(EnableBackgroundLocation), false);
            set => Preferences.Set(nameof(EnableBackgroundLocation), value);
        }

        public static bool EnableJobMap
        {
            // Unlike background location, the job map is on until it is switched off.
            get => Preferences.Get(nameof(EnableJobMap), true);
            set => Preferences.Set(nameof(EnableJobMap), value);
        }

        /// <summary>
        /// An invalid credential when none is stored; setting null removes it.
        /// </summary>
        public static Credential Credential
        {
            get
            {
                var json = Preferences.Get(nameof(Credential), null);
                // With nothing stored, the getter returns a new, empty Credential rather than
                // null, so callers can read its fields directly.
                return json == null ? new Credential() : JsonConvert.DeserializeObject<Credential>(json);
            }
            set
            {
                if (value == null)
                {
                    Preferences.Remove(nameof(Credential));
                }
                else
                {
                    Preferences.Set(nameof(Credential), JsonConvert.SerializeObject(value));
                }
            }
        }

        public static string ApiBaseUrl
        {
            // These defaults apply on every read until a value has been set.
            get => Preferences.Get(nameof(ApiBaseUrl), "http://127.0.0.1:5080/");
            set => Preferences.Set(nameof(ApiBaseUrl), value);
        }

        public static string RollbarEndpoint
        {
            get => Preferences.Get(nameof(RollbarEndpoint), "https://api.rollbar.com/api/1/");
            set => Preferences.Set(nameof(RollbarEndpoint), value);
        }

        public static string RollbarAccessToken
        {
            get => Preferences.Get(nameof(RollbarAccessToken), "YOUR_ROLLBAR_TOKEN");
            set => Preferences.Set(nameof(RollbarAccessToken), value);
        }
    }
}
