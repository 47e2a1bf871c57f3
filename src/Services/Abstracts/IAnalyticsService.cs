/*
 * Analytics calls that identify the user, track events and record screen views, with optional
 * properties.
 */
using System.Threading.Tasks;

namespace BrideLor.Mobile.Services.Abstracts
{
    public interface IAnalyticsService
    {
        Task Identify();
        void Track(string eventName, object properties = null);
        void Screen(string screenName, object properties = null);
    }
}
