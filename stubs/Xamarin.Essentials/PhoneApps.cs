// Stand-in for Xamarin.Essentials 1.8.1: the calls that open another app on a phone
// print a line and are recorded in PhoneApps.Opened instead.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class PhoneApps
    {
        public static List<string> Opened { get; } = new List<string>();

        internal static Task Open(string what)
        {
            Console.WriteLine("[phone] " + what);
            lock (Opened)
            {
                Opened.Add(what);
            }
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => PhoneApps.Open("call " + number);
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message) => PhoneApps.Open($"sms {string.Join(", ", message.Recipients)}: {message.Body}");
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            Recipients = new List<string> { recipient };
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; }
    }

    public static class Email
    {
        /// <summary>
        /// The body is left out of the printed and recorded line, and no mail app opens.
        /// </summary>
        public static Task ComposeAsync(string subject, string body, params string[] to) =>
            PhoneApps.Open($"email {string.Join(", ", to ?? Array.Empty<string>())}: {subject}");
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
            PhoneApps.Open(FormattableString.Invariant($"map {latitude},{longitude} {options?.Name}").TrimEnd());
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => PhoneApps.Open("open " + uri);
    }
}
