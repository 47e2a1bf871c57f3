/*
 * Tests the jobs page for a single day and the status flags of AppointmentModel. The first test
 * moves between days with Next, Prev and a date pick, and records each NewDateSelected message
 * through the PubSub extension. It then opens a job. The theory maps each status string to the
 * four flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Features.JobDetails;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Messages;
using PubSub.Extension;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class JobsTests
    {
        [Fact]
        public void ShowsDaysJobsInOrderMovesByDayAndOpensJob()
        {
            var phone = AppSession.SignIn();
            var dates = new List<DateTime>();
            // The handler collects every date sent while the subscription lasts. It is removed
            // below so that later messages do not add to the list.
            this.Subscribe<NewDateSelected>(m => dates.Add(m.DateTime));
            Assert.True(phone.Shows("Pump replacement"));
            var screen = phone.Screen();
            // Today has four jobs, and the oven service is listed above the boiler repair.
            Assert.Equal(4, phone.Rows());
            Assert.True(screen.IndexOf("Annual oven service") < screen.IndexOf("Boiler repair"));
            Assert.Contains("10:30 - 12:00", screen);

            phone.Tap("Next");
            // After Next the rows are tomorrow's jobs. They no longer include the boiler repair,
            // but there is at least one.
            Assert.True(phone.WaitFor(() => !phone.Screen().Contains("Boiler repair") && phone.Rows() > 0));
            phone.Tap("Next");
            // Two days ahead has no jobs, which shows as the message and zero rows.
            Assert.True(phone.Shows("No jobs assigned for this day"));
            Assert.Equal(0, phone.Rows());
            phone.Tap("Prev");
            phone.PickDate(DateTime.Today);
            Assert.True(phone.Shows("Boiler repair"));
            // Next, Next, Prev and the date pick send today plus 1, 2, 1 and 0 days, in that
            // order.
            Assert.Equal(new[] { 1, 2, 1, 0 }.Select(d => DateTime.Today.AddDays(d)), dates);
            this.Unsubscribe<NewDateSelected>();

            phone.Tap("Boiler repair");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobDetailsPage && phone.Screen().Contains("Oak Dental")));
        }

        [Theory]
        [InlineData("Scheduled", true, false, false, false)]
        [InlineData("WaitingForParts", true, false, false, false)]
        [InlineData("InProgress", false, true, false, false)]
        [InlineData("ReadyForBilling", false, false, true, false)]
        [InlineData("Done", false, false, true, false)]
        [InlineData("Cancelled", false, false, false, true)]
        public void StatusFlagsFollowStatus(string status, bool scheduled, bool inProgress, bool finished, bool cancelled)
        {
            var model = AppointmentModel.FromAppointment(new Appointment { Status = status });
            // The flags are compared as one ordered array. For example, "WaitingForParts" counts
            // as scheduled, and "Done" counts as finished like "ReadyForBilling".
            Assert.Equal(new[] { scheduled, inProgress, finished, cancelled }, new[] { model.IsScheduled, model.IsInProgress, model.IsFinished, model.IsCancelled });
        }
    }
}
