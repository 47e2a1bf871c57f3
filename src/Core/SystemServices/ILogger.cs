/*
 * Logging contract with four levels. Every call takes optional details and a data dictionary,
 * warnings and errors may carry an exception, and critical entries are keyed on the exception.
 */
using System;
using System.Collections.Generic;

namespace BrideLor.Mobile.Core.SystemServices
{
    public interface ILogger
    {
        void WriteInfo(string message, string details = null, Dictionary<string, object> dataList = null);
        void WriteWarning(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null);
        void WriteError(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null);
        void WriteCritical(Exception exception, string details = null, Dictionary<string, object> dataList = null);
    }
}
