/*
 * Keeps the list of one day's jobs for the jobs screen. Changing Date, through the previous-day
 * and next-day commands or directly, publishes NewDateSelected and starts a load. Appearing and
 * the refresh command also load. Each load asks IAppointmentService for the day, orders the jobs
 * by start and maps them to AppointmentModel rows, then publishes FinishedLoadingAppointments.
 * Selecting a row opens that job's details page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrideLor.Mobile.Core.DI;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Features.JobDetails;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using PubSub.Extension;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.Jobs
{
    /// <summary>
    /// The technician's jobs of one day, today at first, in start-time order.
    /// </summary>
    public class JobsViewModel : ViewModelBase
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppointmentService _appointmentService;
        private DateTime _date = DateTime.Today;
        private ObservableCollection<AppointmentModel> _appointments;
        private bool _isRefreshing;
        private bool _canNavigate = true;

        public JobsViewModel(IAnalyticsService analyticsService, IAppointmentService appointmentService)
        {
            _analyticsService = analyticsService;
            _appointmentService = appointmentService;
            // Built once here, while the other commands create a new Command each time their
            // property is read.
            ViewDetailsCommand = new Command<AppointmentModel>(async m => await OnAppointmentSelected(m));
        }

        public ICommand ViewDetailsCommand { get; }

        /// <summary>
        /// Example: from today this sets Date to yesterday, and the Date setter then publishes and
        /// reloads.
        /// </summary>
        public ICommand GoToPrevDay => new Command(() => Date = Date.AddDays(-1));

        public ICommand GoToNextDay => new Command(() => Date = Date.AddDays(1));

        public ICommand RefreshListOfJobsCommand => new Command(async () => await LoadAppointments());

        /// <summary>
        /// Each new day is loaded and announced with NewDateSelected.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                // The time of day is stripped before comparing, so setting the same day at another
                // hour changes nothing and starts no load.
                if (SetPropertyValue(ref _date, value.Date))
                {
                    this.Publish(new NewDateSelected(_date));
                    // Not awaited, so the setter returns at once and the load writes Appointments
                    // when it finishes.
                    LoadAppointments();
                }
            }
        }

        public ObservableCollection<AppointmentModel> Appointments
        {
            get => _appointments;
            set
            {
                SetPropertyValue(ref _appointments, value);
                // Both flags are computed from Appointments, so they must be raised again whenever
                // the list is replaced.
                OnPropertyChanged(nameof(HasAppointments));
                OnPropertyChanged(nameof(HasNoAppointments));
            }
        }

        public bool HasAppointments => Appointments?.Any() == true;

        /// <summary>
        /// Before the first load, both HasAppointments and HasNoAppointments are false, because the
        /// list is still null.
        /// </summary>
        public bool HasNoAppointments => Appointments != null && !Appointments.Any();

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetPropertyValue(ref _isRefreshing, value);
        }

        public bool CanNavigate
        {
            get => _canNavigate;
            set => SetPropertyValue(ref _canNavigate, value);
        }

        public override async void OnAppearing()
        {
            _analyticsService.Screen("Jobs");
            await LoadAppointments();
        }

        private async Task LoadAppointments()
        {
            CanNavigate = false;
            // The day is captured before the await so that the result can be checked against Date
            // when it arrives.
            var date = Date;
            try
            {
                var appointments = await _appointmentService.GetAppointments(date);
                if (date != Date)
                {
                    // A later day was chosen meanwhile; its own load shows it.
                    return;
                }
                // Sorted by Start before mapping, because AppointmentModel carries no start time
                // to sort by later.
                Appointments = new ObservableCollection<AppointmentModel>(appointments.OrderBy(a => a.Start).Select(AppointmentModel.FromAppointment));
            }
            catch (Exception exception)
            {
                Logger.Instance.WriteError("Exception while loading jobs", nameof(LoadAppointments), exception);
                // Any failure shows an empty list, which makes HasNoAppointments true; the error
                // itself is only logged.
                Appointments = new ObservableCollection<AppointmentModel>();
            }
            finally
            {
                IsRefreshing = false;
                CanNavigate = true;
            }
            // Reached only when the load was not discarded as stale, including a load that failed.
            this.Publish(new FinishedLoadingAppointments());
        }

        private async Task OnAppointmentSelected(AppointmentModel m)
        {
            var vm = DependencyResolver.Resolve<JobDetailsViewModel>();
            vm.JobId = m.JobId;
            await NavigationService.NavigateToJobDetailsAsync(vm);
        }
    }
}
