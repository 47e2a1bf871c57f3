/*
 * Sends log entries to Rollbar at info, warning, error and critical levels. Each method builds a
 * data dictionary, adds the details and exception when given, appends user and device fields
 * through AppendUserDetails, then hands it to the shared Rollbar instance. Critical entries go
 * through a blocking logger limited to 10 seconds; the other levels use the default instance. A
 * failure while logging is swallowed and only a console line is written, so it is not passed back
 * to the caller.
 */
using System;
using System.Collections.Generic;
using BrideLor.Mobile.Services.Abstracts;
using BrideLor.Mobile.Domain;
using Rollbar;
using Xamarin.Forms;
using Plugin.LatestVersion;
using Xamarin.Essentials;

namespace BrideLor.Mobile.Core.SystemServices
{
    public class RollbarLogger : ILogger
    {
        private readonly IUserService _userService;

        public RollbarLogger(IUserService userService)
        {
            _userService = userService;
        }

        public void WriteInfo(string message, string details = null, Dictionary<string, object> dataList = null)
        {
            try
            {
                // A caller's dictionary is filled in place, so it gains the Details and user keys;
                // if it already holds "Details", the Add below throws and the entry is not sent.
                if (dataList == null)
                {
                    dataList = new Dictionary<string, object>();
                }

                if (!string.IsNullOrWhiteSpace(details))
                {
                    dataList.Add("Details", details);
                }

                AppendUserDetails(ref dataList);

                // The interpolation turns a null message into an empty string.
                RollbarLocator.RollbarInstance.Info($"{message ?? ""}", dataList);
            }
            catch
            {
                Console.WriteLine("Exception while logging to rollbar");
            }
        }

        public void WriteWarning(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null)
        {
            try
            {
                if (dataList == null)
                {
                    dataList = new Dictionary<string, object>();
                }

                if (!string.IsNullOrWhiteSpace(details))
                {
                    dataList.Add("Details", details);
                }

                // The exception travels as a data value under "Exception", not as Rollbar's
                // exception payload, for all levels but critical.
                if (exception != null)
                {
                    dataList.Add("Exception", exception);
                }

                AppendUserDetails(ref dataList);

                RollbarLocator.RollbarInstance.Warning($"{message ?? ""}", dataList);
            }
            catch
            {
                Console.WriteLine("Exception while logging to rollbar");
            }
        }

        public void WriteError(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null)
        {
            try
            {
                if (dataList == null)
                {
                    dataList = new Dictionary<string, object>();
                }

                if (!string.IsNullOrWhiteSpace(details))
                {
                    dataList.Add("Details", details);
                }

                if (exception != null)
                {
                    dataList.Add("Exception", exception);
                }

                AppendUserDetails(ref dataList);

                RollbarLocator.RollbarInstance.Error($"{message ?? ""}", dataList);
            }
            catch
            {
                Console.WriteLine("Exception while logging to rollbar");
            }
        }

        public void WriteCritical(Exception exception, string details = null, Dictionary<string, object> dataList = null)
        {
            try
            {
                if (dataList == null)
                {
                    dataList = new Dictionary<string, object>();
                }

                if (!string.IsNullOrWhiteSpace(details))
                {
                    dataList.Add("Details", details);
                }

                if (exception != null)
                {
                    dataList.Add("Exception", exception);
                }

                AppendUserDetails(ref dataList);

                // Critical sends the exception itself as the payload, so no message text is
                // attached, and blocks the calling thread for up to 10 seconds while the entry is
                // sent.
                RollbarLocator.RollbarInstance.AsBlockingLogger(TimeSpan.FromSeconds(10)).Critical(exception, dataList);
            }
            catch
            {
                Console.WriteLine("Exception while logging to rollbar");
            }
        }

        /// <summary>
        /// Adds user and device fields; any failure, such as a null user or a key already present,
        /// is swallowed, leaving only the fields added before it, and the entry is still sent.
        /// </summary>
        private void AppendUserDetails(ref Dictionary<string, object> dataList)
        {
            try
            {
                var currentUser = GetUser();
                dataList.Add("Email", currentUser.Email);
                dataList.Add("Name", currentUser.FirstName + ' ' + currentUser.LastName);
                dataList.Add("TenantId", currentUser.TenantId);
                dataList.Add("Company", currentUser.CompanyName);
                dataList.Add("OS", Device.RuntimePlatform);
                dataList.Add("Device", DeviceInfo.Model + " (" + DeviceInfo.Manufacturer + ") [" + DeviceInfo.VersionString + "]");
                dataList.Add("Version", CrossLatestVersion.Current.InstalledVersionNumber);
            }
            catch { }
        }

        /// <summary>
        /// Waits on the async lookup with .Result so the synchronous logging methods can read the
        /// user.
        /// </summary>
        private UserProfile GetUser()
        {
            return _userService.GetCurrentUser().Result;
        }
    }
}
