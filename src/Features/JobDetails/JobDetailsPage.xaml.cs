/*
 * Shows a job's location on a map: while the page is visible it listens for ShowPinOnMap messages,
 * replaces the map's pins with one pin for the message and centres the map there. Back presses go
 * through the navigation service instead of the default handling.
 */
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.UI;
using PubSub.Extension;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrideLor.Mobile.Features.JobDetails
{
    public partial class JobDetailsPage : BasePage
    {
        public JobDetailsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Subscribed on each appearing, as OnDisappearing unsubscribes.
            this.Subscribe<ShowPinOnMap>((m) => 
            {
                // Map changes run on the UI thread, whatever thread publishes the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Clearing first keeps only the latest message's pin on the map.
                        Map.Pins.Clear();
                        Map.Pins.Add(new Pin
                        {
                            Type = PinType.Place,
                            Position = m.GpsPoint.Position,
                            Label = m.Contact ?? string.Empty,
                            Address = m.Location
                        });

                        var zoomLevel = 15; // some decent value
                        // 360 / 2^15 = 360 / 32768, about 0.011 degrees for both the latitude and
                        // longitude span.
                        double latlongDegrees = 360 / (Math.Pow(2, zoomLevel));

                        Map.MoveToRegion(new MapSpan(m.GpsPoint.Position, latlongDegrees, latlongDegrees));
                    }
                    catch (Exception ex)
                    {
                        // A failed map update is only logged, so the handler never throws.
                        Console.WriteLine(ex);
                    }
                });
            });
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () => await NavigationService.NavigateBackAsync());
            // Returning true stops the default back handling, leaving navigation to the queued
            // call.
            return true;
        }

        protected override void OnDisappearing()
        {
            this.Unsubscribe<ShowPinOnMap>();
        }
    }
}
