/*
 * Declares async calls that send a coordinate pair and fetch availability information.
 */
using System.Threading.Tasks;

namespace BrideLor.Mobile.Proxies.Abstratcs
{
    public interface ILocationProxy
    {
        Task<bool> SendLocation(double latitude, double longitude);
        Task<AvailabilitiesInfo> GetAvailability();
    }
}
