using System.Linq;
using BrideLor.ApiServer;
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
            phone.Toggle("Show Job Map");
            phone.Toggle("Send Location in Background");
            CrossGeolocator.Current.SetPosition(51.1, -2.1);
            Assert.True(phone.WaitFor(() => Sent("tom") == 1));
            CrossGeolocator.Current.SetPosition(51.2, -2.2);
            Assert.True(phone.WaitFor(() => Sent("tom") == 2));
            CrossGeolocator.Current.SetPosition(51.2, -2.2);
            Assert.False(phone.WaitFor(() => Sent("tom") > 2, 1000));

            phone = AppSession.StartPhone(newPhone: false);
            Assert.True(phone.WaitFor(() => Sent("tom") == 3));
            Assert.EndsWith("51.2,-2.2", ApiServer.ApiServer.Printed.Last(l => l.StartsWith("location tom")));
            phone.Tap("Settings");
            Assert.True(phone.Shows("(on)"));
            Assert.True(phone.Screen().IndexOf("(on)") < phone.Screen().IndexOf("(off)"));
            phone.Toggle("Send Location in Background");
            CrossGeolocator.Current.SetPosition(51.3, -2.3);
            phone.Back();
            Assert.True(phone.Shows("Boiler repair"));
            phone.Tap("Boiler repair");
            Assert.True(phone.Shows("Oak Dental"));
            Assert.DoesNotContain(phone.Screen(), line => line.StartsWith("(map"));
            Assert.Equal(3, Sent("tom"));
        }

        [Fact]
        public void NothingIsSentOutsideWorkingHours()
        {
            var phone = AppSession.SignIn("ann@example.com", "secret2");
            phone.Tap("Settings");
            Assert.True(phone.Shows("(on)"));
            phone.Toggle("Send Location in Background");
            CrossGeolocator.Current.SetPosition(52.1, -1.1);
            Assert.False(phone.WaitFor(() => Sent("ann") > 0, 1000));
            phone.Toggle("Send Location in Background");
        }

        private static int Sent(string user)
        {
            return ApiServer.ApiServer.Printed.Count(line => line.StartsWith($"location {user}@"));
        }
    }
}
