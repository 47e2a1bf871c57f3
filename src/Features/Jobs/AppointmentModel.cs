/*
 * Turns a domain Appointment into a flat job-list row. It copies the appointment's fields and
 * derives three status flags from the status string. IsScheduled then follows from those flags, so
 * any status that matches none of them counts as scheduled.
 */
using BrideLor.Mobile.Domain;

namespace BrideLor.Mobile.Features.Jobs
{
    /// <summary>
    /// One row of a job list. A job is scheduled when it is neither finished, in progress nor
    /// cancelled.
    /// </summary>
    public class AppointmentModel
    {
        public int JobId { get; set; }
        public string Title { get; set; }
        public string CustomerName { get; set; }
        public string Location { get; set; }
        public string Status { get; set; }
        public string StartTimeEndTimeFormated { get; set; }
        public bool IsFinished { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsScheduled => !IsFinished && !IsInProgress && !IsCancelled;

        public static AppointmentModel FromAppointment(Appointment appointment)
        {
            // Status matching is exact and case-sensitive. "Done" and "ReadyForBilling" both mark
            // a job finished, while a status such as "New" sets none of the three flags, so
            // IsScheduled is true. A missing Customer gives a null CustomerName.
            return new AppointmentModel
            {
                Title = appointment.Title,
                CustomerName = appointment.Customer?.Name,
                Location = appointment.Location,
                IsFinished = appointment.Status == "ReadyForBilling" || appointment.Status == "Done",
                IsInProgress = appointment.Status == "InProgress",
                IsCancelled = appointment.Status == "Cancelled",
                StartTimeEndTimeFormated = appointment.Schedule,
                JobId = appointment.Id,
                Status = appointment.Status
            };
        }
    }
}
