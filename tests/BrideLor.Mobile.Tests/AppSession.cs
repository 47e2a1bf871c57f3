/*
 * Starts the API server once for the test run and starts the app on a phone against it, with
 * either fresh or kept app folders. ApiUrl is a static field, so the server starts the first time
 * the class is used. StartPhone resets connectivity and any queued dialog answers before each
 * start. SignIn, Shows and Rows build on StartPhone. The assembly attribute turns off parallel
 * tests because these statics and the one server are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Acr.UserDialogs;
using BrideLor.Mobile.Features.Jobs;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrideLor.Mobile.Tests
{
    /// <summary>
    /// The API stand-in, started once for all tests, and the app started on a new phone stand-in
    /// against it.
    /// </summary>
    public static class AppSession
    {
        /// <summary>
        /// The static initializer runs once, so every test shares this server and URL.
        /// </summary>
        public static readonly string ApiUrl = StartApi();

        public static string StartApi()
        {
            // Port 0 makes the system choose a free port. The listener only reads the port number
            // and is stopped at once, so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The trailing slash is needed because callers append paths such as "auth/logout"
            // directly.
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            BrideLor.ApiServer.ApiServer.Start(url);
            return url;
        }

        /// <summary>
        /// A new phone has empty app folders; otherwise the app starts again on the same phone.
        /// </summary>
        public static Phone.Phone StartPhone(bool newPhone = true)
        {
            // Forces a collection and waits for finalizers, so objects left from an earlier start
            // are finalized before the next start begins.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (newPhone)
            {
                // A new GUID folder under the temp path gives empty data and cache folders.
                // Without newPhone the folders stay as they were, as after an app restart.
                var folder = Path.Combine(Path.GetTempPath(), "bridelor-tests", Guid.NewGuid().ToString("N"));
                FileSystem.AppDataDirectory = Path.Combine(folder, "data");
                FileSystem.CacheDirectory = Path.Combine(folder, "cache");
            }
            // Tests may switch the network off, so every start resets it to online.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // Answers left in the queue would otherwise be taken by the next test's prompts.
            UserDialogs.Answers.Clear();
            return Phone.Phone.Start(ApiUrl);
        }

        public static Phone.Phone SignIn(string email = "tom@example.com", string password = "secret1")
        {
            var phone = StartPhone();
            phone.Type("Email", email);
            phone.Type("Password", password);
            phone.Tap("Sign In");
            // Sign-in counts as done only when the jobs page shows. Asserting here makes a failed
            // sign-in stop the test at this point.
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobsPage));
            return phone;
        }

        /// <summary>
        /// Screen gives one string per line, and Contains matches a whole line, not part of one.
        /// The result says whether that line appears before WaitFor gives up.
        /// </summary>
        public static bool Shows(this Phone.Phone phone, string text)
        {
            return phone.WaitFor(() => phone.Screen().Contains(text));
        }

        /// <summary>
        /// List rows appear on the screen as lines that start with "|", so this counts the rows
        /// shown.
        /// </summary>
        public static int Rows(this Phone.Phone phone)
        {
            return phone.Screen().Count(line => line.StartsWith("|"));
        }
    }
}
