/*
 * Reads the phone's position through the CrossGeolocator plugin and sends it with ILocationProxy.
 * Before sending, it checks the working hours reported by the proxy's availability, unless the
 * caller turns that check off. Positions come either from one-off SendCurrentLocationIfUpdated
 * calls or, once StartListeningAsync has run, from the plugin's PositionChanged events. Every send
 * goes through SendLocationIfUpdated, which holds a lock and skips coordinates equal to the last
 * ones sent successfully.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrideLor.Mobile.Core;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace BrideLor.Mobile.Services
{
    /// <summary>
    /// Reports the phone's position to the API during working hours, skipping a position equal to
    /// the last one sent.
    /// </summary>
    public class LocationService : ILocationService
    {
        private readonly ILocationProxy _locationProxy;
        /// <summary>
        /// Serializes the compare, send and record steps, so two positions that arrive together
        /// cannot both pass the equality check before either is recorded.
        /// </summary>
        private readonly AsyncLock _sendLock = new AsyncLock();
        /// <summary>
        /// Null until the first successful send; comparing null with a coordinate is false, so the
        /// first position is always sent.
        /// </summary>
        private double? _lastLatitude;
        private double? _lastLongitude;

        public LocationService(ILocationProxy locationProxy)
        {
            _locationProxy = locationProxy;
        }

        public async Task<bool> SendCurrentLocationIfUpdated(double accuracy = 50d, bool disableWorkingHoursCheck = false, int timeoutInMilliseconds = 10000, Action<Position> resultingPositionAction = null)
        {
            // The position is read before the hours check, so resultingPositionAction receives it
            // even when nothing is sent.
            var position = await GetCurrentLocation(accuracy, timeoutInMilliseconds).ConfigureAwait(false);
            resultingPositionAction?.Invoke(position);
            if (!disableWorkingHoursCheck && !await IsWithinWorkingHours().ConfigureAwait(false))
            {
                return false;
            }
            return await SendLocationIfUpdated(position.Latitude, position.Longitude).ConfigureAwait(false);
        }

        public async Task<Position> GetCurrentLocation(double accuracy = 50d, int timeoutInMilliseconds = 10000)
        {
            // The accuracy is set on the shared plugin instance and stays in effect for later
            // reads.
            CrossGeolocator.Current.DesiredAccuracy = accuracy;
            return await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(timeoutInMilliseconds)).ConfigureAwait(false);
        }

        public async Task<bool> SendLocationIfUpdated(double latitude, double longitude)
        {
            using (await _sendLock.LockAsync().ConfigureAwait(false))
            {
                // Exact equality, so a coordinate that differs in its last digit counts as new and
                // is sent.
                if (_lastLatitude == latitude && _lastLongitude == longitude)
                {
                    return false;
                }

                var sent = await _locationProxy.SendLocation(latitude, longitude).ConfigureAwait(false);
                // Recorded only on success, so a failed send is tried again when the same position
                // comes next.
                if (sent)
                {
                    _lastLatitude = latitude;
                    _lastLongitude = longitude;
                }
                return sent;
            }
        }

        public async Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            // Removing the handler before adding it keeps a single subscription when listening is
            // started more than once.
            CrossGeolocator.Current.PositionChanged -= OnPositionChanged;
            CrossGeolocator.Current.PositionChanged += OnPositionChanged;
            // When already listening, it returns true without restarting, so new minimumTime and
            // minimumDistance values are not applied.
            return CrossGeolocator.Current.IsListening
                || await CrossGeolocator.Current.StartListeningAsync(minimumTime, minimumDistance, includeHeading, listenerSettings).ConfigureAwait(false);
        }

        public async Task<bool> StopListeningAsync()
        {
            CrossGeolocator.Current.PositionChanged -= OnPositionChanged;
            return await CrossGeolocator.Current.StopListeningAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Within working hours when today's entry is available and now lies between its From and
        /// To; a missing bound does not limit.
        /// </summary>
        public async Task<bool> IsWithinWorkingHours()
        {
            var availability = await _locationProxy.GetAvailability().ConfigureAwait(false);
            var now = DateTime.Now;
            // Finds today's entry by day name, ignoring case, so "monday" matches
            // DayOfWeek.Monday; local time is used.
            var today = availability?.Availabilities?.FirstOrDefault(a => string.Equals(a.DayOfWeek, now.DayOfWeek.ToString(), StringComparison.OrdinalIgnoreCase));
            // Both bounds are inclusive: with From 08:00 and To 17:00, 17:00 counts and 17:01 does
            // not. No entry, or IsAvailable false, gives false.
            return today != null && today.IsAvailable
                && (today.From == null || now.TimeOfDay >= today.From)
                && (today.To == null || now.TimeOfDay <= today.To);
        }

        public bool IsListening()
        {
            return CrossGeolocator.Current.IsListening;
        }

        /// <summary>
        /// An exception leaving an async void handler cannot be caught by the code that raised the
        /// event, so every failure is logged here as a warning.
        /// </summary>
        private async void OnPositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                if (await IsWithinWorkingHours().ConfigureAwait(false))
                {
                    await SendLocationIfUpdated(e.Position.Latitude, e.Position.Longitude).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.WriteWarning("Exception while sending location", exception: exception);
            }
        }
    }
}
