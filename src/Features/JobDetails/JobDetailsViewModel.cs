/*
 * The page calls OnAppearing, which records the screen and starts LoadJob. LoadJob reads the
 * permission state, fetches the job by JobId, builds the list models and stores the job. When the
 * job has coordinates it then publishes a map pin. Each command records an analytics event and
 * then opens the phone, messaging, email or map app, calls the appointment service, or navigates.
 * The commands that change the job reload it afterwards, so the page shows the status the server
 * now holds. Before the first load, every value derived from the job is null, false or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Messages;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using PubSub.Extension;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.JobDetails
{
    /// <summary>
    /// One job, loaded each time its page appears. Every bound value is read from the loaded job,
    /// so one change notification refreshes the whole page.
    /// </summary>
    public class JobDetailsViewModel : ViewModelBase
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppointmentService _appointmentService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Null until the first load succeeds; a reload that fails keeps the last job on screen.
        /// </summary>
        private Domain.JobDetails _job;

        public JobDetailsViewModel(IAnalyticsService analyticsService, IAppointmentService appointmentService, IUserDialogs userDialogs)
        {
            _analyticsService = analyticsService;
            _appointmentService = appointmentService;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Every service call uses this value; SignJob passes JobNumber instead.
        /// </summary>
        public int JobId { get; set; }

        public bool HasPaddingTop => Device.RuntimePlatform == Device.iOS;
        public bool DataLoaded => _job != null;
        public bool EnableJobMap => Helpers.Settings.EnableJobMap;
        public bool DisableJobMap => !EnableJobMap;
        /// <summary>
        /// Refreshed on each load from the state of the when-in-use location permission.
        /// </summary>
        public bool LocationPermission { get; private set; }
        public string PageTitle => _job?.Title;
        public string Location => _job?.Location;
        /// <summary>
        /// Gives the abbreviated weekday, two-digit day, abbreviated month and four-digit year of
        /// Start, then a space, then the Schedule text.
        /// </summary>
        public string DateTimeFormat => _job == null ? null : $"{_job.Start:ddd dd MMM yyyy} {_job.Schedule}";
        public bool HasContact => !string.IsNullOrWhiteSpace(Contact);
        public bool HasNoContact => !HasContact;
        public string CustomerName => _job?.Customer?.Name;
        public string Contact => _job?.Contact;
        public int JobNumber => _job?.JobNumber ?? 0;
        public string Status => _job?.Status;
        public bool HasCustomStatuses => _job?.CustomStatuses?.Any() == true;
        /// <summary>
        /// Joins the names with a comma and a space, so A and B give "A, B"; no workers gives an
        /// empty string.
        /// </summary>
        public string Workers => string.Join(", ", _job?.Workers ?? new List<string>());
        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);
        public string Description => _job?.Description;
        public bool HasServiceItems => ServiceItems?.Any() == true;
        public List<ServiceItemModel> ServiceItems { get; private set; }
        public bool HasCustomFields => CustomFields?.Any() == true;
        public List<CustomFieldModel> CustomFields { get; private set; }
        public bool HasNotes => Notes?.Any() == true;
        public List<NoteModel> Notes { get; private set; }
        public bool HasChecklist => Checklist?.Any() == true;
        public List<ChecklistItem> Checklist { get; private set; }
        public bool HasSignature => _job?.Signature != null;
        /// <summary>
        /// The signature image is fetched from its URL, resolved against the API address.
        /// </summary>
        public ImageSource SignatureImageSource => HasSignature ? ImageSource.FromUri(FileUri(_job.Signature.Url)) : null;
        public string SignatureDate => _job?.Signature?.Date.ToString("ddd dd MMM yyyy HH:mm");
        /// <summary>
        /// Read from the device on every call; the value bound to the page is refreshed only when a
        /// property change is raised, such as after a load.
        /// </summary>
        public bool IsOffline => Connectivity.NetworkAccess != NetworkAccess.Internet;

        /// <summary>
        /// The action commands can run only when this is true, since a button with a command
        /// takes its enabled state from the command.
        /// </summary>
        public bool CanDoAction => !IsOffline;

        /// <summary>
        /// A scheduled job can be started and a job in progress finished.
        /// </summary>
        public bool CanStartOrFinish => Status == "Scheduled" || Status == "InProgress";
        /// <summary>
        /// Any status other than InProgress, Scheduled included, shows Start Job.
        /// </summary>
        public string ActionText => Status == "InProgress" ? "Finish Job" : "Start Job";

        /// <summary>
        /// Only a job that has been started can be signed, and only once.
        /// </summary>
        public bool ViewSignButton => (Status == "InProgress" || Status == "ReadyForBilling" || Status == "Done") && !HasSignature;

        /// <summary>
        /// Like the other commands here, this property builds a new Command each time it is read.
        /// </summary>
        public ICommand NavigateBack => new Command(async () => await NavigationService.NavigateBackAsync());

        public ICommand CallCustomerCommand => new Command(() =>
        {
            _analyticsService.Track("Calling Customer");
            PhoneDialer.Open(_job.Customer.Phone);
        });

        public ICommand SmsCustomerCommand => new Command(async () =>
        {
            _analyticsService.Track("Messaging Customer");
            await Sms.ComposeAsync(new SmsMessage(string.Empty, _job.Customer.Phone));
        });

        public ICommand EmailCustomerCommand => new Command(async () =>
        {
            _analyticsService.Track("Emailing Customer");
            await Email.ComposeAsync($"Job #{JobNumber}: {PageTitle}", string.Empty, _job.Customer.Email);
        });

        public ICommand DirectionCommand => new Command(async () =>
        {
            _analyticsService.Track("Getting Directions");
            // Opens the device's map app at the job's coordinates, labelled with the location
            // text.
            await Xamarin.Essentials.Map.OpenAsync(_job.GpsPoint.Latitude, _job.GpsPoint.Longitude, new MapLaunchOptions { Name = Location });
        });

        public ICommand StartFinishJob => new Command(async () =>
        {
            // Scheduled starts the job; any other status finishes it.
            var starting = Status == "Scheduled";
            _analyticsService.Track(starting ? "Starting Job" : "Finishing Job");
            _userDialogs.ShowLoading(ActionText);
            var done = starting ? await _appointmentService.StartJob(JobId) : await _appointmentService.FinishJob(JobId);
            _userDialogs.HideLoading();
            if (!done)
            {
                _userDialogs.Alert("The job was not updated, please try again");
            }
            // The job is reloaded whether or not the update succeeded, so the status and the
            // buttons come from the server again.
            LoadJob();
        }, () => CanDoAction);

        public ICommand ChangeStatus => new Command(async () =>
        {
            var statuses = _job.CustomStatuses;
            // The sheet returns the title of the chosen button; Cancel, or any text that matches
            // no status, leaves the job unchanged.
            var title = await _userDialogs.ActionSheetAsync("Change Status", "Cancel", null, buttons: statuses.Select(s => s.Title).ToArray());
            // If two statuses share a title, the first one is used.
            var status = statuses.FirstOrDefault(s => s.Title == title);
            if (status == null)
            {
                return;
            }

            _analyticsService.Track("Changing Job Status", new { status = status.Key });
            if (!await _appointmentService.ChangeJobStatus(JobId, status.Key))
            {
                _userDialogs.Alert("The status was not changed, please try again");
            }
            // The job is reloaded after a failure too, so the page shows the server's status.
            LoadJob();
        });

        public ICommand AddNote => new Command(async () => await NavigationService.NavigateToJobNoteAsync(JobId), () => CanDoAction);

        /// <summary>
        /// Signing uses JobNumber, while the other service calls use JobId.
        /// </summary>
        public ICommand SignJob => new Command(async () => await NavigationService.NavigateToSignJobAsync(JobNumber), () => CanDoAction);

        public override void OnAppearing()
        {
            _analyticsService.Screen("Job Details");
            LoadJob();
        }

        private async void LoadJob()
        {
            _userDialogs.ShowLoading("Loading job");
            try
            {
                // Checked before the fetch, so the value is current when the change notification
                // fires.
                LocationPermission = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted;
                var job = await _appointmentService.GetJobDetails(JobId);
                // Amounts use N2, so 1234.5 shows as 1,234.50 in an English culture; a null list
                // stays null and its Has flag is false.
                ServiceItems = job.ServiceItems?.Select(i => new ServiceItemModel { Title = i.Title, Amount = i.Amount.ToString("N2"), Description = i.Description }).ToList();
                CustomFields = job.CustomFields?.Select(f => new CustomFieldModel { Label = f.Label, Value = f.Value }).ToList();
                Notes = job.Notes?.Select(n => new NoteModel
                {
                    Description = n.Text,
                    DateFormat = n.Date.ToString("ddd dd MMM yyyy HH:mm"),
                    Attachements = n.Files?.Select(CreateAttachment).ToList()
                }).ToList();
                Checklist = job.Checklist?.Select(t => new ChecklistItem { Text = t }).ToList();
                // The models are built before _job is set, so DataLoaded turns true only when
                // every list is ready.
                _job = job;
                // An empty property name tells bindings that every property changed, the computed
                // ones included.
                OnPropertyChanged(string.Empty);

                if (job.GpsPoint != null)
                {
                    // The pin carries the coordinates, the location text and the contact name; a
                    // job without coordinates publishes nothing.
                    this.Publish(new ShowPinOnMap(job.GpsPoint, job.Location, job.Contact));
                }
            }
            catch (Exception exception)
            {
                // A failure in the permission check, the fetch or the model building is logged and
                // shown in an alert; the previous job, if there is one, stays on screen.
                Logger.Instance.WriteError("Exception while loading job details", nameof(LoadJob), exception);
                _userDialogs.Alert("The job could not be loaded");
            }
            finally
            {
                // Runs on both paths, so the loading dialog is hidden when the load ends.
                _userDialogs.HideLoading();
            }
        }

        private static Attachment CreateAttachment(JobFile file)
        {
            // The same absolute URI serves the thumbnail and the launcher, which opens it with
            // whichever app handles that URI.
            var uri = FileUri(file.Url);
            return new Attachment
            {
                ThumbnailImageSource = ImageSource.FromUri(uri),
                FileName = file.FileName,
                FileTapCommand = new Command(async () => await Launcher.OpenAsync(uri))
            };
        }

        /// <summary>
        /// Resolves a relative URL by standard URI rules: a path that starts with / replaces the
        /// base path, and an absolute URL is used as it is.
        /// </summary>
        private static Uri FileUri(string url)
        {
            return new Uri(new Uri(Helpers.Settings.ApiBaseUrl), url);
        }
    }
}
