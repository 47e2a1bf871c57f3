using System;
using System.Collections.Generic;

namespace BrideLor.Mobile.Domain
{
    /// <summary>
    /// One job with everything the details page shows. Contact is the contact person's name and
    /// may be null; calls, messages and emails go to the customer's phone and email.
    /// </summary>
    public class JobDetails : Appointment
    {
        public DateTime End { get; set; }
        public string Contact { get; set; }
        public GpsPoint GpsPoint { get; set; }
        public List<string> Workers { get; set; }
        public string Description { get; set; }
        public List<ServiceItem> ServiceItems { get; set; }
        public List<CustomField> CustomFields { get; set; }
        public List<JobNote> Notes { get; set; }
        public List<string> Checklist { get; set; }
        public List<JobStatus> CustomStatuses { get; set; }
        public JobSignature Signature { get; set; }
    }

    public class ServiceItem
    {
        public string Title { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
    }

    public class CustomField
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }

    public class JobNote
    {
        public string Text { get; set; }
        public DateTime Date { get; set; }
        public List<JobFile> Files { get; set; }
    }

    /// <summary>
    /// Url is relative to the API's address.
    /// </summary>
    public class JobFile
    {
        public string FileName { get; set; }
        public string Url { get; set; }
    }

    public class JobSignature
    {
        public DateTime Date { get; set; }
        public string Url { get; set; }
    }
}
