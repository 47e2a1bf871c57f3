/*
 * Plain data shapes for availability: a wrapper around an array of entries, each with a
 * day-of-week string, optional from/to times and an availability flag.
 */
using System;
using System.Net.Http;
using BrideLor.Mobile.Core.Networking;
using Newtonsoft.Json;
using BrideLor.Mobile.Proxies.Abstratcs;
using BrideLor.Mobile.Services.Abstracts;

namespace BrideLor.Mobile.Proxies
{
    public class AvailabilitiesInfo
    {
        public AvailabilityInfo[] Availabilities { get; set; }
    }

    public class AvailabilityInfo
    {
        public string DayOfWeek { get; set; }
        public TimeSpan? From { get; set; }
        public TimeSpan? To { get; set; }
        public bool IsAvailable { get; set; }
    }
}
