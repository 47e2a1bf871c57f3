/*
 * Exposes two toggles stored in Helpers.Settings. Changing the background-location toggle also
 * publishes a start or stop message through PubSub, which lets a subscriber control the background
 * service.
 */
namespace BrideLor.Mobile.Features.Settings
{
    using BrideLor.Mobile.Helpers;
    using BrideLor.Mobile.UI;
    using PubSub.Extension;

    public class SettingsViewModel : ViewModelBase
    {
        public bool SendDeviceLocationInBackground
        {
            get => Helpers.Settings.EnableBackgroundLocation;
            set
            {
                // Setting the current value returns early, so the setting is not rewritten and no
                // duplicate start or stop message is published.
                if (Helpers.Settings.EnableBackgroundLocation == value) {
                    return;
                }

                Helpers.Settings.EnableBackgroundLocation = value;

                // The new value is already saved when the message goes out: true publishes the
                // start message, false the stop one.
                if (value) {
                    this.Publish<StartLocatoinBackgroundService>();
                }
                else {
                    this.Publish<StopLocatoinBackgroundService>();
                }
            }
        }

        public bool ShowJobMap
        {
            get => Helpers.Settings.EnableJobMap;
            set
            {
                // Unlike background location, this toggle only stores the value and publishes
                // nothing.
                if (Helpers.Settings.EnableJobMap == value)
                {
                    return;
                }

                Helpers.Settings.EnableJobMap = value;
            }
        }
    }
}
