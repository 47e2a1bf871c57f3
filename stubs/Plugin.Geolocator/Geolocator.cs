// Stand-in for the Xam.Plugin.Geolocator package: the phone's GPS, whose position is set by
// the caller through SetPosition.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) => Position = position;

        public Position Position { get; }
    }

    public class ListenerSettings
    {
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; set; } = new Geolocator();
    }

    public class Geolocator
    {
        private readonly object _lock = new object();
        private Position _position;

        public double DesiredAccuracy { get; set; } = 100;

        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>Fails with InvalidOperationException while no position has been set (no GPS fix).</summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            // The timeout, token and includeHeading are ignored here, whereas the plugin gives up
            // after the timeout and honours cancellation.
            var held = _position;
            return held == null
                ? Task.FromException<Position>(new InvalidOperationException("The GPS has no fix."))
                : Task.FromResult(new Position(held.Latitude, held.Longitude) { Timestamp = DateTimeOffset.Now });
        }

        /// <summary>
        /// minimumTime and minimumDistance are ignored, so each SetPosition while listening raises
        /// PositionChanged, while the plugin filters updates by them.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null) =>
            Task.FromResult(SetListening(true));

        public Task<bool> StopListeningAsync() => Task.FromResult(SetListening(false));

        /// <summary>The same GPS as a newly started app sees it: the held position, no listeners.</summary>
        public Geolocator ForNewApp() => new Geolocator { _position = _position };

        public void SetPosition(double latitude, double longitude)
        {
            _position = new Position(latitude, longitude) { Timestamp = DateTimeOffset.Now };
            Console.WriteLine(FormattableString.Invariant($"[gps] {latitude},{longitude}"));
            if (IsListening)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(new Position(latitude, longitude) { Timestamp = _position.Timestamp }));
            }
        }

        private bool SetListening(bool listening)
        {
            lock (_lock)
            {
                var changed = IsListening != listening;
                IsListening = listening;
                return changed;
            }
        }
    }
}
