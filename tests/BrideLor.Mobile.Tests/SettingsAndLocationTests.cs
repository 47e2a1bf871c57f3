/*
 * Tests the settings switches and background location sending. CrossGeolocator.Current.SetPosition
 * supplies new positions, and Sent counts the location lines the API server prints for a user. The
 * first test checks that switches survive a restart, that each new position is sent once and a
 * repeated one is not, and that turning sending off stops it and hides the job map. The second
 * test changes the server's record of a user's availability and checks that nothing is sent
 * outside working hours.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrideLor.ApiServer;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Services.Abstracts;
using Plugin.Geolocator;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class SettingsAndLocationTests
    {
        [Fact]
        public void SwitchesAreKeptAndNewPositionsAreSentInWorkingHours()
        {
            var phone = AppSession.SignIn();
            phone.Tap("Settings");
            Assert.True(phone.Shows("(on)"));
            // Given the checks below, this turns the job map off and background sending on.
            phone.Toggle("Show Job Map");
            phone.Toggle("Send Location in Background");
            CrossGeolocator.Current.SetPosition(51.1, -2.1);
            Assert.True(phone.WaitFor(() => Sent("tom") == 1));
            CrossGeolocator.Current.SetPosition(51.2, -2.2);
            Assert.True(phone.WaitFor(() => Sent("tom") == 2));
            // A repeated position is not sent again. WaitFor gives false when the count stays at 2
            // for 1000 ms.
            CrossGeolocator.Current.SetPosition(51.2, -2.2);
            Assert.False(phone.WaitFor(() => Sent("tom") > 2, 1000));

            phone = AppSession.StartPhone(newPhone: false);
            // After the restart, the kept switch sends the last position once more, which makes
            // three.
            Assert.True(phone.WaitFor(() => Sent("tom") == 3));
            Assert.EndsWith("51.2,-2.2", ApiServer.ApiServer.Printed.Last(l => l.StartsWith("location tom")));
            phone.Tap("Settings");
            Assert.True(phone.Shows("(on)"));
            Assert.True(phone.Screen().IndexOf("(on)") < phone.Screen().IndexOf("(off)"));
            // Sending is turned off, so the next position must not be counted; the count stays at
            // 3.
            phone.Toggle("Send Location in Background");
            CrossGeolocator.Current.SetPosition(51.3, -2.3);
            phone.Back();
            Assert.True(phone.Shows("Boiler repair"));
            phone.Tap("Boiler repair");
            Assert.True(phone.Shows("Oak Dental"));
            // With the map switch off, the details page shows no map line.
            Assert.DoesNotContain(phone.Screen(), line => line.StartsWith("(map"));
            Assert.Equal(3, Sent("tom"));
        }

        [Fact]
        public async Task NothingIsSentOutsideWorkingHours()
        {
            var phone = AppSession.SignIn("ann@example.com", "secret2");
            phone.Tap("Settings");
            Assert.True(phone.Shows("(on)"));
            phone.Toggle("Send Location in Background");
            // This edits the user held by the API server, which the location service then reads.
            // The three cases are not available all day, available only from an hour ahead, and
            // available only until an hour ago.
            var ann = ApiServer.ApiServer.Held.Users.Single(u => u.Email == "ann@example.com");
            var now = DateTime.Now.TimeOfDay;
            var hour = TimeSpan.FromHours(1);
            foreach (var availability in new[]
            {
                new Availability { From = TimeSpan.Zero, To = TimeSpan.FromDays(1), IsAvailable = false },
                new Availability { From = now + hour, To = TimeSpan.FromDays(1), IsAvailable = true },
                new Availability { From = TimeSpan.Zero, To = now - hour, IsAvailable = true },
            })
            {
                ann.Availability = availability;
                Assert.False(await DependencyResolver.Resolve<ILocationService>().IsWithinWorkingHours());
            }
            // A position during non-working hours must not be sent.
            CrossGeolocator.Current.SetPosition(52.1, -1.1);
            Assert.False(phone.WaitFor(() => Sent("ann") > 0, 1000));
            phone.Toggle("Send Location in Background");
        }

        /// <summary>
        /// Matches "location " followed by the user's name and the "@" of their email, so only that
        /// user's lines are counted.
        /// </summary>
        private static int Sent(string user)
        {
            return ApiServer.ApiServer.Printed.Count(line => line.StartsWith($"location {user}@"));
        }
    }
}
