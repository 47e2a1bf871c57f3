/*
 * Implements the logger interface with empty bodies, so every message, warning, error and critical
 * entry sent through it is discarded.
 */
using System;
using System.Collections.Generic;

namespace BrideLor.Mobile.Core.SystemServices
{
    public class DebugLogger : ILogger
    {
        public void WriteInfo(string message, string details = null, Dictionary<string, object> dataList = null)
        {

        }

        public void WriteWarning(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null)
        {

        }

        public void WriteError(string message, string details = null, Exception exception = null, Dictionary<string, object> dataList = null)
        {

        }

        /// <summary>
        /// Critical entries are dropped here as well, whereas RollbarLogger sends them through a
        /// blocking logger.
        /// </summary>
        public void WriteCritical(Exception exception, string details = null, Dictionary<string, object> dataList = null)
        {
        }
    }
}
