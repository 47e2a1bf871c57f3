using System;
using System.Collections.Generic;

namespace BrideLor.Mobile.Domain
{
    /// <summary>
    /// A job as the day's list and the search list show it; Schedule is the start and end time as
    /// text.
    /// </summary>
    public class Appointment
    {
        public int Id { get; set; }
        public int JobNumber { get; set; }
        public string Title { get; set; }
        public Customer Customer { get; set; }
        public string Location { get; set; }
        public string Status { get; set; }
        public string Schedule { get; set; }
        public DateTime Start { get; set; }
    }

    public class Customer
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    public class AppointmentSearchResult
    {
        public List<Appointment> Jobs { get; set; }
    }
}
