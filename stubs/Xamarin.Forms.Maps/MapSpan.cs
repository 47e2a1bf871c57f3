// Stands in for Xamarin.Forms.Maps.MapSpan: a region around a center.
namespace Xamarin.Forms.Maps
{
    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            // Both spans are kept exactly as given here, while Xamarin.Forms clamps them to at
            // most 90 and 180 degrees.
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }
}
