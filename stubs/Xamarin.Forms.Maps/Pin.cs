// Stands in for Xamarin.Forms.Maps.Pin, PinType and MapType.
namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    /// <summary>
    /// This stub uses plain properties, while in Xamarin.Forms a Pin is an Element whose properties
    /// are bindable.
    /// </summary>
    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}
