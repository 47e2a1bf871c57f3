/*
 * OnAppearing loads the predefined texts once. AddNewNoteImage captures photos and keeps each
 * one's file path for sending and an image source for display. AddPredefinedText appends a chosen
 * text to the note. AddNote passes the text and the paths to the service and goes back only on
 * success; on failure it stays on the page so the user can retry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.JobDetails
{
    /// <summary>
    /// A new note of a job: its text and the photos taken for it, sent together.
    /// </summary>
    public class JobNoteViewModel : ViewModelBase
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly IAppointmentService _appointmentService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Kept in step with Attachments, with one path per image shown; these paths are what
        /// AddNote sends.
        /// </summary>
        private readonly List<string> _photoPaths = new List<string>();
        private List<string> _predefinedTexts = new List<string>();
        private string _newNoteText;
        private bool _dataLoaded;

        public JobNoteViewModel(IAnalyticsService analyticsService, IAppointmentService appointmentService, IUserDialogs userDialogs)
        {
            _analyticsService = analyticsService;
            _appointmentService = appointmentService;
            _userDialogs = userDialogs;
        }

        public int JobId { get; set; }

        public ObservableCollection<ImageSource> Attachments { get; } = new ObservableCollection<ImageSource>();

        public bool DataLoaded
        {
            get => _dataLoaded;
            set => SetPropertyValue(ref _dataLoaded, value);
        }

        public string NewNoteText
        {
            get => _newNoteText;
            set
            {
                SetPropertyValue(ref _newNoteText, value);
                // CanAddNote depends on the text, so its change is raised here as well.
                OnPropertyChanged(nameof(CanAddNote));
            }
        }

        public bool HasPredefinedTexts => _predefinedTexts.Any();

        /// <summary>
        /// A note needs text or a photo.
        /// </summary>
        public bool CanAddNote => !string.IsNullOrWhiteSpace(NewNoteText) || Attachments.Any();

        public ICommand AddNewNoteImage => new Command(async () =>
        {
            var photo = await MediaPicker.CapturePhotoAsync();
            if (photo == null)
            {
                // A cancelled capture returns null, and nothing is added.
                return;
            }

            _photoPaths.Add(photo.FullPath);
            Attachments.Add(ImageSource.FromFile(photo.FullPath));
            // A photo alone makes the note valid, so CanAddNote is raised again.
            OnPropertyChanged(nameof(CanAddNote));
        });

        public ICommand AddPredefinedText => new Command(async () =>
        {
            var text = await _userDialogs.ActionSheetAsync("Insert Predefined Text", "Cancel", null, buttons: _predefinedTexts.ToArray());
            // Cancel, or dismissing the sheet, gives text that is not in the list, so nothing is
            // added.
            if (_predefinedTexts.Contains(text))
            {
                // Appends with one space between: "Gate locked" followed by "Call ahead" gives
                // "Gate locked Call ahead".
                NewNoteText = string.IsNullOrEmpty(NewNoteText) ? text : NewNoteText + " " + text;
            }
        });

        public ICommand AddNote => new Command(async () =>
        {
            // Only the number of photos is tracked, not the note text.
            _analyticsService.Track("Adding Note", new { photos = _photoPaths.Count });
            _userDialogs.ShowLoading("Saving note");
            var saved = await _appointmentService.AddNote(JobId, NewNoteText, _photoPaths);
            _userDialogs.HideLoading();
            if (saved)
            {
                await NavigationService.NavigateBackAsync();
            }
            else
            {
                _userDialogs.Alert("Error saving note please try again");
            }
        });

        public ICommand NavigateBack => new Command(async () => await NavigationService.NavigateBackAsync());

        public override async void OnAppearing()
        {
            _analyticsService.Screen("Job Note");
            // The texts are fetched once per view model, so returning to the page does not load
            // them again.
            if (!DataLoaded)
            {
                _predefinedTexts = await _appointmentService.GetPredefinedNoteTexts();
                OnPropertyChanged(nameof(HasPredefinedTexts));
                DataLoaded = true;
            }
        }
    }
}
