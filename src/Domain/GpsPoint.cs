/*
 * Latitude and longitude; Position converts them for maps and is skipped in JSON.
 */
using Newtonsoft.Json;
using Xamarin.Forms.Maps;

namespace BrideLor.Mobile.Domain
{
    public class GpsPoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        [JsonIgnore]
        public Position Position => new Position(Latitude, Longitude);
    }
}
