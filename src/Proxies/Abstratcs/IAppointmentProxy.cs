/*
 * The API calls for jobs, which AppointmentProxy makes over HTTP. The bool tasks carry the result
 * of each POST.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Proxies.Abstratcs
{
    public interface IAppointmentProxy
    {
        Task<List<Appointment>> GetAppointments(DateTime date);
        Task<JobDetails> GetJobDetails(int jobId);
        Task<List<JobStatus>> GetJobStatuses();
        Task<AppointmentSearchResult> SearchAppointments(string text, string status, int page, int pageSize);
        Task<bool> StartJob(int jobId);
        Task<bool> FinishJob(int jobId);
        Task<bool> ChangeJobStatus(int jobId, string status);
        Task<List<string>> GetPredefinedNoteTexts();
        Task<bool> AddNote(int jobId, string text, IEnumerable<string> photoPaths);
        /// <summary>
        /// Keyed by a job number, where the other job calls take a job id.
        /// </summary>
        Task<bool> SignJob(int jobNumber, byte[] signature);
    }
}
