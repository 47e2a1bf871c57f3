/*
 * Tests job search, both from the menu and in the filter view model. The menu's status picker must
 * list All, then the statuses from the shared API. Results load in pages as the list is scrolled
 * to its end. Searches can filter by term or by the Missed status. In the last test a
 * DispatchProxy implements IAppointmentService and gives a fixed status list. Of that list the
 * view model keeps only some statuses and adds neither All nor Missed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Features.JobDetails;
using BrideLor.Mobile.Features.JobSearch;
using BrideLor.Mobile.Services.Abstracts;
using Xunit;

namespace BrideLor.Mobile.Tests
{
    public class JobSearchTests
    {
        [Fact]
        public void MenuSearchPagesThroughAllJobsAndOpensOne()
        {
            var phone = AppSession.SignIn();
            phone.OpenMenu();
            Assert.True(phone.Shows("<All v of All, Scheduled, In Progress, Ready For Billing, Missed, Cancelled, Waiting For Parts, On Hold>"));

            phone.Tap("Search");
            // The first page holds 20 rows.
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobSearchPage && phone.Rows() == 20));
            // Each scroll to the end loads the next page: 20 rows become 40 and then 46, so the
            // last page holds 6.
            foreach (var rows in new[] { 40, 46 })
            {
                phone.ScrollToEnd();
                Assert.True(phone.WaitFor(() => phone.Rows() == rows));
            }
            phone.ScrollToEnd();
            // One more scroll must load nothing. WaitFor gives false when the count stays at 46
            // for 1000 ms.
            Assert.False(phone.WaitFor(() => phone.Rows() != 46, 1000));

            phone.Tap("Gas safety check");
            // The opened job is identified by its customer line on the details page.
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobDetailsPage && phone.Screen().Contains("Park Flats")));
        }

        [Fact]
        public void SearchesByTermAndByMissedStatus()
        {
            var phone = AppSession.SignIn();
            phone.OpenMenu();
            // Waits for the picker line so that the menu is ready before typing.
            Assert.True(phone.WaitFor(() => phone.Screen().Any(line => line.StartsWith("<All v"))));
            phone.Type("Enter Search Term", "boiler");
            phone.Tap("Search");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobSearchPage && phone.Rows() == 5));

            phone.OpenMenu();
            // The term is cleared so that the second search filters by the Missed status alone.
            phone.Type("Enter Search Term", "");
            phone.Pick("Missed");
            phone.Tap("Search");
            Assert.True(phone.WaitFor(() => phone.CurrentPage is JobSearchPage && phone.Rows() == 9));
        }

        [Fact]
        public async Task FewStatusesGetNeitherAllNorMissed()
        {
            AppSession.StartPhone();
            // The view model is built directly with the proxy in place of the app's service.
            // OnAppearing starts loading without being awaited, so the fixed delay gives it time
            // to finish.
            var viewModel = new JobFiltersViewModel(DependencyResolver.Resolve<IAnalyticsService>(), DispatchProxy.Create<IAppointmentService, FewStatuses>());
            viewModel.OnAppearing();
            await Task.Delay(100);
            // Of the five keys, "New" and "Done" are dropped and the other three keep their order.
            // The first of them becomes the selected status.
            Assert.Equal(new[] { "Scheduled", "InProgress", "OnHold" }, viewModel.Statuses.Select(s => s.Key));
            Assert.Equal("Scheduled", viewModel.Status.Key);
        }

        public class FewStatuses : DispatchProxy
        {
            /// <summary>
            /// Every method of the interface gets this same Task&lt;List&lt;JobStatus&gt;&gt;, so
            /// the proxy only suits calls that expect that type.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return Task.FromResult(new[] { "New", "Scheduled", "Done", "InProgress", "OnHold" }.Select(k => new JobStatus { Key = k, Title = k }).ToList());
            }
        }
    }
}
