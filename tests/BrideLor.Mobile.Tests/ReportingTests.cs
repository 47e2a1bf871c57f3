/*
 * Checks that signing in sends analytics events and that a logged error carries the user's email.
 * Both are read from the lines the API server prints in ApiServer.Printed.
 */
using System.Linq;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Services.Abstracts;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class ReportingTests
    {
        [Fact]
        public void SignedInUsersEventsReachTheStandInWithDistinctId()
        {
            var phone = AppSession.SignIn();
            // The same id "42-7" must appear on the profile update and on each tracked event for
            // this user.
            Assert.True(phone.WaitFor(() => ApiServer.ApiServer.Printed.Contains("mixpanel engage 42-7 tom@example.com")));
            Assert.True(phone.WaitFor(() => ApiServer.ApiServer.Printed.Contains("mixpanel track Logging In 42-7")));
            Assert.True(phone.WaitFor(() => ApiServer.ApiServer.Printed.Contains("mixpanel track Viewed Jobs 42-7")));
        }

        [Fact]
        public void LoggedErrorCarriesUserDetails()
        {
            var phone = AppSession.SignIn();
            // A logger is built directly on the user service. The long 20000 ms wait gives the
            // error report time to be sent.
            new RollbarLogger(DependencyResolver.Resolve<IUserService>()).WriteError("Test failure", exception: new System.Exception("boom"));
            Assert.True(phone.WaitFor(() => ApiServer.ApiServer.Printed.Contains("rollbar error Test failure tom@example.com"), 20000));
        }
    }
}
