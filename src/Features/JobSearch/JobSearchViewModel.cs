/*
 * Drives a paged job search screen. On each appearance it drops the current list, records an
 * analytics event and builds a new infinite-scroll collection. That collection's load callback
 * asks the appointment service for the next page, using whatever SearchText and Status hold at
 * that moment. Page numbers come from how many items are already loaded, and a short page stops
 * further loading. Choosing an item resolves a details view model, sets its job id and navigates
 * to it.
 */
using BrideLor.Mobile.Core;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Features.Jobs;
using BrideLor.Mobile.Messaging;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using PubSub.Extension;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace BrideLor.Mobile.Features.JobSearch
{

    public class JobSearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Used as the requested page size, to work out the next page number and to detect the last
        /// page, so these three must agree.
        /// </summary>
        private const int PageSize = 20;
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppointmentService _appointmentService;
        private string _status = "";
        private string _searchText = "";
        private InfiniteScrollCollection<AppointmentModel> _appointments;
        private bool _isWorking;
        private bool _isLoadingOnScroll;

        public ICommand ViewDetailsCommand {get;}
        public JobSearchViewModel(IAnalyticsService analyticsService, IAppointmentService appointmentService)
        {
            _analyticsService = analyticsService;
            _appointmentService = appointmentService;

            ViewDetailsCommand = new Command<AppointmentModel>(async m => await OnAppointmentSelected(m));
        }

        private async Task OnAppointmentSelected(AppointmentModel m)
        {
            var vm = DependencyResolver.Resolve<Features.JobDetails.JobDetailsViewModel>();
            vm.JobId = m.JobId;
            await NavigationService.NavigateToJobDetailsAsync(vm);
        }

        public InfiniteScrollCollection<AppointmentModel> Appointments 
        { 
            get => _appointments;
            set => SetPropertyValue(ref _appointments, value);
        }

        private async Task InitiateAppointments(bool excute = false)
        {
            // Clears the old collection's load callback before replacing it, so that callback is
            // no longer attached to the collection being dropped.
            if (Appointments?.OnLoadMore != null)
            {
                Appointments.OnLoadMore = null;
                Appointments = null;
            }

            if (excute)
                _analyticsService.Track("Searching Jobs");

            Appointments = new InfiniteScrollCollection<AppointmentModel>
            {
                // A page shorter than PageSize was the last one.
                OnCanLoadMore = () => Appointments.Count % PageSize == 0,
                OnLoadMore = async () =>
                {
                    try
                    {
                        // The next page number follows from the loaded count. For example, 0 items
                        // gives page 1 and 40 items gives 40/20+1 = page 3.
                        var page = Appointments.Count / PageSize + 1;
                        _analyticsService.Track("Scrolling Job Search", new { page, count = PageSize });

                        // If the service result or its Jobs is null, the callback returns null
                        // instead of an empty sequence.
                        return (await _appointmentService.SearchAppointments(SearchText, Status, page, PageSize))?.Jobs?
                            .Select(AppointmentModel.FromAppointment);
                    }
                    catch (Exception exception)
                    {
                        Logger.Instance.WriteError("Exception while scrolling job serach", nameof(InitiateAppointments), exception);
                        // An empty page leaves the count unchanged, so OnCanLoadMore still reports
                        // more whenever the count is a multiple of PageSize.
                        return Array.Empty<AppointmentModel>();
                    }
                }
            };
            // Only the first page is loaded here; later pages come through OnLoadMore.
            if (excute)
                await Appointments.LoadMoreAsync();
        }

        public string Status
        {
            get => _status;
            set => SetPropertyValue(ref _status, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetPropertyValue(ref _searchText, value);
        }

        public bool IsWorking
        {
            get => _isWorking;
            set => SetPropertyValue(ref _isWorking, value);
        }

        public bool IsLoadingOnScroll
        {
            get => _isLoadingOnScroll;
            set => SetPropertyValue(ref _isLoadingOnScroll, value);
        }

        /// <summary>
        /// Each appearance rebuilds the list from page 1 using the current filters.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            await InitiateAppointments(true);            
        }

        public override void OnDisappearing()
        {
            this.Unsubscribe<JobSelected>();
            base.OnDisappearing();
        }
    }
}
