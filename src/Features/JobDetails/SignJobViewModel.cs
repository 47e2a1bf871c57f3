/*
 * Holds the job number and the signature delegates supplied by the page, and runs the signing
 * flow. SignJob checks for a stroke, shows a loading dialog, gets the PNG bytes and sends them
 * with the job number to the appointment service. On success it navigates back; on failure it
 * shows an alert and stays on the page. SignJob invokes both delegates, so the page must assign
 * them before the command can run.
 */
using BrideLor.Mobile.Core;
using BrideLor.Mobile.Core.SystemServices;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.UI;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrideLor.Mobile.Features.JobDetails
{
    public class SignJobViewModel : ViewModelBase
    {
        private readonly IAppointmentService _appointmentService;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        private readonly IAnalyticsService _analyticsService;

        public SignJobViewModel(IAnalyticsService analyticsService, Acr.UserDialogs.IUserDialogs userDialogs, IAppointmentService appointmentService)
        {
            _analyticsService = analyticsService;
            _userDialogs = userDialogs;
            _appointmentService = appointmentService;
        }

        private int _jobNumber;
        public int JobNumber { get => _jobNumber; set => SetPropertyValue(ref _jobNumber, value); }

        /// <summary>
        /// Set by the page to return the drawn signature as PNG bytes, or null when nothing is
        /// drawn.
        /// </summary>
        public Func<System.Threading.Tasks.Task<byte[]>> SignatureFromStream { get; set; }
        public Func<bool> HasSignature { get; set; }


        /// <summary>
        /// The getter builds a new Command on each read.
        /// </summary>
        public ICommand NavigateBack => new Command(async () =>
        {
            await NavigateToJobDetailsAsync();
        });
        public ICommand SignJob => new Command(async () =>
        {
            // With no stroke the command returns without any dialog or tracking.
            if (!HasSignature()) return;
            _analyticsService.Track("Signing job");
            _userDialogs.ShowLoading("Signing job");
            var signature = await SignatureFromStream();
            // The result is used as a success flag. On false, the loading dialog is hidden and the
            // user stays here to try again.
            var response = await _appointmentService.SignJob(JobNumber, signature);
            if (response)
            {
                _userDialogs.HideLoading();
                await NavigateToJobDetailsAsync();
            }
            else
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert("Error saving job signature please try again");
            }
        });

        /// <summary>
        /// Both the back command and a successful signing leave the page through this helper.
        /// </summary>
        private async System.Threading.Tasks.Task NavigateToJobDetailsAsync()
        {
            await NavigationService.NavigateBackAsync();
        }
    }
}
