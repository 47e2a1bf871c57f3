/*
 * Bundles a GPS point with location and contact text; the constructor takes the point first, not
 * in property order.
 */
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Messages
{
    class ShowPinOnMap
    {
        public string Location { get; set; }
        public GpsPoint GpsPoint { get; set; }
        public string Contact { get; set; }

        public ShowPinOnMap(GpsPoint gpsPoint, string location, string contact)
        {
            this.Location = location;
            this.GpsPoint = gpsPoint;
            this.Contact = contact;
        }
    }
}
