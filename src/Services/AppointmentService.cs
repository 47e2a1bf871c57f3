/*
 * Sits between the view models and IAppointmentProxy. The three list calls await the proxy and
 * replace a null list with an empty one. Every other call returns the proxy's task unchanged, so
 * its result, including null, and its exceptions reach the caller as they are.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Services
{
    /// <summary>
    /// The jobs of the API; a list that the API does not give is empty.
    /// </summary>
    public class AppointmentService : IAppointmentService
    {
        private readonly IAppointmentProxy _appointmentProxy;

        public AppointmentService(IAppointmentProxy appointmentProxy)
        {
            _appointmentProxy = appointmentProxy;
        }

        public async Task<List<Appointment>> GetAppointments(DateTime date)
        {
            // Example: if the proxy yields null for a day, JobsViewModel gets an empty list and
            // shows no jobs without reaching its error path.
            return await _appointmentProxy.GetAppointments(date).ConfigureAwait(false) ?? new List<Appointment>();
        }

        public Task<JobDetails> GetJobDetails(int jobId)
        {
            // No replacement here, so a null from the proxy reaches the caller.
            return _appointmentProxy.GetJobDetails(jobId);
        }

        public async Task<List<JobStatus>> GetJobStatuses()
        {
            return await _appointmentProxy.GetJobStatuses().ConfigureAwait(false) ?? new List<JobStatus>();
        }

        public Task<AppointmentSearchResult> SearchAppointments(string text, string status, int page, int pageSize)
        {
            // The search result is passed through as well, so a null result is not replaced.
            return _appointmentProxy.SearchAppointments(text, status, page, pageSize);
        }

        public Task<bool> StartJob(int jobId)
        {
            return _appointmentProxy.StartJob(jobId);
        }

        public Task<bool> FinishJob(int jobId)
        {
            return _appointmentProxy.FinishJob(jobId);
        }

        public Task<bool> ChangeJobStatus(int jobId, string status)
        {
            return _appointmentProxy.ChangeJobStatus(jobId, status);
        }

        public async Task<List<string>> GetPredefinedNoteTexts()
        {
            return await _appointmentProxy.GetPredefinedNoteTexts().ConfigureAwait(false) ?? new List<string>();
        }

        public Task<bool> AddNote(int jobId, string text, IEnumerable<string> photoPaths)
        {
            return _appointmentProxy.AddNote(jobId, text, photoPaths);
        }

        public Task<bool> SignJob(int jobNumber, byte[] signature)
        {
            return _appointmentProxy.SignJob(jobNumber, signature);
        }
    }
}
