/*
 * Tests writing a note with photos and signing a job, each on a job opened through OpenJob. The
 * note test checks that Submit appears only once there is text, that Cancel drops the draft, and
 * that the submitted note and its photos are listed on the job. The signature test checks that an
 * empty pad cannot be submitted. It then draws two strokes and follows the loading dialog. Finally
 * it downloads the uploaded image and checks pixels on and off the strokes.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrideLor.Mobile.Features.JobDetails;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class NoteAndSignatureTests
    {
        [Fact]
        public void NoteWithTextAndPhotosIsListedOnJob()
        {
            var phone = OpenJob("Radiator flush");
            phone.Tap("New Note / Photo");
            Assert.True(phone.Shows("[Insert Predefined Text]"));
            // The Submit button stays hidden until the note has text.
            Assert.DoesNotContain("[Submit Note]", phone.Screen());
            phone.Type("Note Text", "Leak fixed.");
            Assert.True(phone.Shows("[Submit Note]"));
            // Cancel returns to the details page. The check below that "Leak fixed." is absent
            // shows the draft was not kept.
            phone.Tap("Cancel");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobDetailsPage));

            phone.Tap("New Note / Photo");
            Assert.True(phone.Shows("[Insert Predefined Text]"));
            // Two taps take two photos, and each one shows in the editor as a line starting with
            // "(image".
            phone.Tap("take-photo");
            phone.Tap("take-photo");
            // The queued answer is the predefined text that gets chosen. It fills the note field,
            // which shows as "<Parts ordered>".
            UserDialogs.Answers.Enqueue("Parts ordered");
            phone.Tap("Insert Predefined Text");
            Assert.True(phone.Shows("<Parts ordered>"));
            Assert.True(phone.WaitFor(() => phone.Screen().Count(line => line.StartsWith("(image")) == 2));
            phone.Tap("Submit Note");

            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobDetailsPage && phone.Screen().Contains("Parts ordered")));
            Assert.DoesNotContain("Leak fixed.", phone.Screen());
            // Each photo is listed on the job as a line starting with "photo-".
            Assert.Equal(2, phone.Screen().Count(line => line.StartsWith("photo-")));
        }

        [Fact]
        public async Task SignatureIsSentAndShown()
        {
            var phone = OpenJob("Boiler repair");
            phone.Tap("Sign");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is SignJobPage));
            // With nothing drawn, Sign Job must stay on its page. WaitFor gives false when the
            // page has not changed after 500 ms.
            phone.Tap("Sign Job");
            Assert.False(phone.WaitFor(() => !(phone.CurrentPage is SignJobPage), 500));

            // The first stroke is a horizontal line at y=10 from x=10 to x=100. The second is a
            // slanted line from (10,50) to (100,80).
            phone.Draw(new[] { new Point(10, 10), new Point(100, 10) }, new[] { new Point(10, 50), new Point(100, 80) });
            // Dialog records made so far are skipped, so only the records from this tap are
            // checked.
            var shownBefore = UserDialogs.Shown.Count;
            phone.Tap("Sign Job");
            Assert.True(phone.Shows("Signature"));
            // Right after "loading: Signing job", the next record must be "loading hidden", so no
            // other dialog came in between.
            Assert.True(phone.WaitFor(() => UserDialogs.Shown.Skip(shownBefore).SkipWhile(s => s != "loading: Signing job").ElementAtOrDefault(1) == "loading hidden"));
            Assert.DoesNotContain("[Sign]", phone.Screen());

            // Takes the last image line, "(image URL)", and cuts out the URL between the space and
            // the closing parenthesis.
            var url = phone.Screen().Last(line => line.StartsWith("(image")).Split(' ')[1].TrimEnd(')');
            using var image = SKBitmap.Decode(await new HttpClient().GetByteArrayAsync(url));
            // The image must be at least large enough to hold the drawn points up to (100,80).
            Assert.True(image.Width >= 100 && image.Height >= 80);
            // At x=55 the first stroke is at y=10, and the second is at y = 50 + 30 × 45/90 = 65,
            // so both pixels must be dark. The pixel at y=30 lies between the strokes and must be
            // light.
            Assert.True(image.GetPixel(55, 10).Red < 100 && image.GetPixel(55, 65).Red < 100);
            Assert.True(image.GetPixel(55, 30).Red > 200);
        }

        private static Phone.Phone OpenJob(string title)
        {
            var phone = AppSession.SignIn();
            Assert.True(phone.Shows(title));
            phone.Tap(title);
            Assert.True(phone.Shows("ACTIONS"));
            return phone;
        }
    }
}
