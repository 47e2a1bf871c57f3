/*
 * Declares async operations for reading the device position, sending a location, starting and
 * stopping position listening, and checking working hours; only IsListening is synchronous.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace BrideLor.Mobile.Services.Abstracts
{
    public interface ILocationService
    {
        /// <summary>
        /// The defaults ask for accuracy 50d within a 10000 ms (10 s) timeout, and the optional
        /// callback receives a Position.
        /// </summary>
        Task<bool> SendCurrentLocationIfUpdated(double accuracy = 50d, bool disableWorkingHoursCheck = false, int timeoutInMilliseconds = 10000, Action<Position> resultingPositionAction = null);
        Task<Position> GetCurrentLocation(double accuracy = 50d, int timeoutInMilliseconds = 10000);
        Task<bool> SendLocationIfUpdated(double latitude, double longitude);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
        Task<bool> IsWithinWorkingHours();
        bool IsListening();
    }
}
