namespace BrideLor.Mobile.Features.Settings
{
    /// <summary>
    /// Sent when background location is switched on; the app starts listening.
    /// </summary>
    public class StartLocatoinBackgroundService
    {
    }

    /// <summary>
    /// Sent when background location is switched off; the app stops listening.
    /// </summary>
    public class StopLocatoinBackgroundService
    {
    }
}
