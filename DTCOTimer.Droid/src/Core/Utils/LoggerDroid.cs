/*
 * Writes error and info messages to the Android log under one shared tag. Error builds a
 * multi-line block between start and end markers. The block holds the local time, the caller's
 * file, line and member, which the compiler fills in through the caller-info attributes. The async
 * variants run the synchronous methods on the thread pool.
 */
namespace DTCOTimer.Droid.Core.Utils
{
    using Android.Util;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using DTCOTimer.Core.Interfaces;
    using DTCOTimer.Core.Utils;

    /// <summary>
    /// Android logger
    /// </summary>
    public class LoggerDroid : ILogger
    {
        /// <summary>
        /// Error
        /// </summary>
        /// <param name="text"></param>
        /// <param name="funcName"></param>
        /// <param name="filePath"></param>
        /// <param name="lineNumber"></param>
        public void Error(string text, [CallerMemberName] string funcName = "",
                   [CallerFilePath] string filePath = "",
                   [CallerLineNumber] int lineNumber = 0)
        {
            // Each detail goes on its own line, source path with line number, then method, then
            // message, so one entry reads as a unit in logcat.
            string logMessage = string.Format(
               "{0} ({1})\n Source file: {2}   Line number: {3}\n Method: {4}\n Message: {5}\n{6}",
               Variables.ERROR_MARKER, DateTime.Now, filePath, lineNumber, funcName, text, Variables.ERROR_MARKER_END);

            Android.Util.Log.Error(Variables.LOGGER_TAG, logMessage);
        }

        /// <summary>
        /// Info
        /// </summary>
        /// <param name="text"></param>
        public void Info(string text)
        {
            Android.Util.Log.Info(Variables.LOGGER_TAG, $"{Variables.INFO_MARKER} {text}");
        }

        /// <summary>
        /// Error async
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public Task ErrorAsync(string text, [CallerMemberName] string funcName = "",
                   [CallerFilePath] string filePath = "",
                   [CallerLineNumber] int lineNumber = 0)
        {
            // The caller details are passed on explicitly; left to their defaults, Error would
            // record ErrorAsync as the method. Separate tasks give no ordering guarantee between
            // log entries.
            return Task.Run(() => { Error(text, funcName, filePath, lineNumber); });
        }
       
        /// <summary>
        /// Info async
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public Task InfoAsync(string text)
        {
            return Task.Run(() => { Info(text); });
        }
    }
}
