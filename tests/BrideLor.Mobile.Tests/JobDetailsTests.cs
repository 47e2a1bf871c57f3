/*
 * Checks the job details page after sign-in: the fields and buttons shown for the job's status,
 * the phone apps opened by the contact icons, and the status steps from Scheduled through
 * InProgress and ReadyForBilling to a picked OnHold. It also checks that with no network the page
 * disables its actions and shows only the customer section.
 */
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class JobDetailsTests
    {
        [Fact]
        public void ShowsJobAndRunsItsActions()
        {
            var phone = AppSession.SignIn();
            // Waits for the jobs list so that the tap can find the row.
            Assert.True(phone.Shows("Annual oven service"));
            phone.Tap("Annual oven service");
            Assert.True(phone.Shows("Harbor Bakery"));
            // Each expected item must match a whole screen line. The map line carries the
            // contact's name and the job's coordinates.
            var screen = phone.Screen();
            foreach (var text in new[] { "Mia Stone", "1001", "Scheduled", "Tom Baker, Ann Lee", "Oven service", "120.00", "Gate code",
                "4711", "Seal looked worn", "seal.png", "Check gas pressure", "(map Mia Stone at 51.4505,-2.596)", "[Start Job]" })
            {
                Assert.Contains(text, screen);
            }
            // A scheduled job shows no Sign button. The button appears only once the job is in
            // progress, as checked below.
            Assert.DoesNotContain("[Sign]", screen);

            // Each icon is tapped in turn. Opened apps are recorded in PhoneApps.Opened as text
            // that starts with the kind of app.
            foreach (var icon in new[] { "call", "sms", "email", "direction" })
            {
                phone.Tap(icon);
            }
            // Only the directions entry is waited for. The other three entries are checked right
            // after without waiting.
            Assert.True(phone.WaitFor(() => PhoneApps.Opened.Contains("map 51.4505,-2.596 12 Quay Street, Bristol")));
            Assert.Contains("call 555-0110", PhoneApps.Opened);
            // The SMS entry ends with an empty body after the colon.
            Assert.Contains("sms 555-0110: ", PhoneApps.Opened);
            Assert.Contains("email orders@bakery.example: Job #1001: Annual oven service", PhoneApps.Opened);

            phone.Tap("Start Job");
            Assert.True(phone.Shows("[Finish Job]"));
            Assert.Contains("InProgress", phone.Screen());
            Assert.Contains("[Sign]", phone.Screen());
            phone.Tap("Finish Job");
            Assert.True(phone.Shows("ReadyForBilling"));
            // A finished job no longer offers Finish Job.
            Assert.DoesNotContain("[Finish Job]", phone.Screen());
            // The queued answer is the title picked in the status prompt. The screen then shows
            // the status key "OnHold".
            UserDialogs.Answers.Enqueue("On Hold");
            phone.Tap("Change Status");
            Assert.True(phone.Shows("OnHold"));

            // "navigate-back" is the name of the back button. Seeing another job's title shows
            // that the jobs list is back.
            phone.Tap("navigate-back");
            Assert.True(phone.Shows("Boiler repair"));
        }

        [Fact]
        public void OfflineDisablesActionsAndNoContactShowsCustomerOnly()
        {
            var phone = AppSession.SignIn();
            // The network is switched off after sign-in but before the job is opened, so the
            // details page loads while offline.
            Connectivity.NetworkAccess = NetworkAccess.None;
            Assert.True(phone.Shows("Boiler repair"));
            phone.Tap("Boiler repair");
            Assert.True(phone.Shows("App Offline"));
            var screen = phone.Screen();
            Assert.Contains("[New Note / Photo] (disabled)", screen);
            // The screen must have exactly one "CUSTOMER" line and no contact section for this
            // job.
            Assert.Single(screen, "CUSTOMER");
            Assert.DoesNotContain("CONTACT", screen);
        }
    }
}
