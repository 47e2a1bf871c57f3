/*
 * Turns each job call into an HTTP request through BaseProxy's GetAsync and PostAsync. Reads are
 * GETs on job routes, some with query parameters. Job actions are POSTs whose body is empty, JSON,
 * a multipart form or raw image bytes. The user service is passed on to the base class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BrideLor.Mobile.Core.Networking;
using BrideLor.Mobile.Domain;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;
using Newtonsoft.Json;

namespace BrideLor.Mobile.Proxies
{
    public class AppointmentProxy : BaseProxy, IAppointmentProxy
    {
        public AppointmentProxy(IUserService userService) : base(userService)
        {
        }

        public async Task<List<Appointment>> GetAppointments(DateTime date)
        {
            // Sent as a year-month-day string in the invariant culture, so the time of day is
            // dropped and the phone's culture settings do not change the format.
            var parameters = new Dictionary<string, object> { ["date"] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
            // default(TimeSpan) is the zero timespan; AddNote is the only call that passes its own
            // timeout.
            return await this.GetAsync<List<Appointment>>("jobs", default(TimeSpan), parameters).ConfigureAwait(false);
        }

        public async Task<JobDetails> GetJobDetails(int jobId)
        {
            return await this.GetAsync<JobDetails>($"jobs/{jobId}", default(TimeSpan), null).ConfigureAwait(false);
        }

        public async Task<List<JobStatus>> GetJobStatuses()
        {
            return await this.GetAsync<List<JobStatus>>("jobstatuses", default(TimeSpan), null).ConfigureAwait(false);
        }

        public async Task<AppointmentSearchResult> SearchAppointments(string text, string status, int page, int pageSize)
        {
            var parameters = new Dictionary<string, object>
            {
                ["text"] = text,
                ["status"] = status,
                ["page"] = page,
                ["pageSize"] = pageSize
            };
            return await this.GetAsync<AppointmentSearchResult>("jobs/search", default(TimeSpan), parameters).ConfigureAwait(false);
        }

        public async Task<bool> StartJob(int jobId)
        {
            // Start and finish are POSTs with no body; the route alone names the action.
            return await this.PostAsync($"jobs/{jobId}/start", null, default(TimeSpan), false).ConfigureAwait(false);
        }

        public async Task<bool> FinishJob(int jobId)
        {
            return await this.PostAsync($"jobs/{jobId}/finish", null, default(TimeSpan), false).ConfigureAwait(false);
        }

        public async Task<bool> ChangeJobStatus(int jobId, string status)
        {
            // The body is a JSON object with a single Status property, for example
            // {"Status":"Done"}.
            var stringContent = new StringContent(JsonConvert.SerializeObject(new { Status = status }), Encoding.UTF8, "application/json");
            return await this.PostAsync($"jobs/{jobId}/status", stringContent, default(TimeSpan), false).ConfigureAwait(false);
        }

        public async Task<List<string>> GetPredefinedNoteTexts()
        {
            return await this.GetAsync<List<string>>("notetexts", default(TimeSpan), null).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the text and each photo file in one multipart form.
        /// </summary>
        public async Task<bool> AddNote(int jobId, string text, IEnumerable<string> photoPaths)
        {
            // A null text is sent as an empty text field. The using block disposes the form and
            // its parts after the POST completes.
            using (var content = new MultipartFormDataContent { { new StringContent(text ?? ""), "text" } })
            {
                foreach (var path in photoPaths)
                {
                    // Each file is read whole into memory and added under the same field name
                    // "files" with its own file name, so three paths give three parts. A missing
                    // file throws here, before any request is made.
                    content.Add(new ByteArrayContent(File.ReadAllBytes(path)), "files", Path.GetFileName(path));
                }
                // Given two minutes, unlike the other calls, for a form that can carry several
                // photos.
                return await this.PostAsync($"jobs/{jobId}/notes", content, TimeSpan.FromMinutes(2), false).ConfigureAwait(false);
            }
        }

        public async Task<bool> SignJob(int jobNumber, byte[] signature)
        {
            var content = new ByteArrayContent(signature);
            // The signature bytes form the whole body and are labelled as PNG whatever they
            // contain.
            content.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            return await this.PostAsync($"signatures/{jobNumber}", content, default(TimeSpan), false).ConfigureAwait(false);
        }
    }
}
