/*
 * Two calls on relative API paths through the shared base proxy. One posts the current coordinates
 * as JSON and returns the bool result of PostAsync. The other reads availability data,
 * deserialized by GetAsync into AvailabilitiesInfo.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrideLor.Mobile.Core.Networking;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Proxies
{
    public class LocationProxy : BaseProxy, ILocationProxy
    {
        public LocationProxy(IUserService userService) : base(userService)
        {
        }

        public async Task<bool> SendLocation(double latitude, double longitude)
        {
            string apiUrl = "workerlocation";

            // The anonymous object serializes as {"Latitude":...,"Longitude":...}, so its property
            // names make up the request body.
            var locationInfo = new { Latitude = latitude, Longitude = longitude };

            string jsonMessage = JsonConvert.SerializeObject(locationInfo);

            var stringContent = new StringContent(jsonMessage, Encoding.UTF8, "application/json");

            return await this.PostAsync(apiUrl, stringContent, default(TimeSpan), true).ConfigureAwait(false);
        }

        public async Task<AvailabilitiesInfo> GetAvailability()
        {
            string apiUrl = "workeravailability";

            return await this.GetAsync<AvailabilitiesInfo>(apiUrl, default(TimeSpan), null).ConfigureAwait(false);
        }
    }
}
