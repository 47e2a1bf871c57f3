/*
 * Lets the user choose a search term and a job status, then hands both to the search results page.
 * On each appearance it logs a screen view. The first time, it also loads the statuses, reshapes
 * that list and selects its first entry.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BrideLor.Mobile.Core;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using PubSub.Extension;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.JobSearch
{
    public class JobFiltersViewModel : ViewModelBase
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppointmentService _appointmentService;

        private string _searchTerm;
        private ObservableCollection<JobStatus> _statuses;
        private JobStatus _status;

        public JobFiltersViewModel(IAnalyticsService analyticsService, IAppointmentService appointmentService)
        {
            _analyticsService = analyticsService;
            _appointmentService = appointmentService;
        }

        /// <summary>
        /// Closes the main menu before navigating. The "All" choice becomes an empty status, while
        /// no selection passes null.
        /// </summary>
        public ICommand Search => new Command(async () =>
        {
            this.Publish(new CloseMainMenuMessage());
            await NavigationService.NavigateToSearchResultsPageAsync(new Filters()
            {
                SearchTerm = SearchTerm,
                Status = Status?.Key == "All" ? "" : Status?.Key
            });
        });

        public string SearchTerm
        {
            get => _searchTerm;
            set => SetPropertyValue(ref _searchTerm, value);
        }

        public ObservableCollection<JobStatus> Statuses
        {
            get => _statuses;
            set => SetPropertyValue(ref _statuses, value);
        }

        public JobStatus Status
        {
            get => _status;
            set => SetPropertyValue(ref _status, value);
        }

        public override async void OnAppearing()
        {

            _analyticsService.Screen("Job Filters");
            // Loads only while the list is null or empty, so coming back to the page keeps the
            // user's current choice.
            if (!(Statuses?.Any() ?? false))
            {
                var statuses = await _appointmentService.GetJobStatuses();
                statuses = statuses.Where(s => s.Key != "New" && s.Key != "Done").ToList();
                // With five remaining statuses A to E, "Missed" goes in at index 3
                // (A,B,C,Missed,D,E). Inserting "All" afterwards moves it to index 4; reversing
                // the two inserts would change where "Missed" lands.
                if (statuses.Any() && statuses.Count > 3)
                {
                    statuses.Insert(3, new JobStatus()
                    {
                        Key = "Missed",
                        Title = "Missed"
                    });
                    statuses.Insert(0, new JobStatus()
                    {
                        Key = "All",
                        Title = "All"
                    });
                }

                Statuses = new ObservableCollection<JobStatus>(statuses);
                // Selects "All" when it was inserted; otherwise this selects the first remaining
                // status, or null if none remain.
                Status = Statuses.FirstOrDefault();
            }
        }
    }
}
