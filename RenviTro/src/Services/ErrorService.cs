using Favorite.Platform.Services.Interfaces;
using RenviTro.Dtos;
using RenviTro.Models;
using System;
using System.IO;
using System.Net;
using System.Text;
using Xamarin.Essentials;

namespace RenviTro.Services
{
    /// <summary>
    /// Builds the error messages shown to the user and keeps the application log file
    /// (Constants.LogFileName in the app's local folder). Errors are written to the file only
    /// while logging is enabled, a switch kept in the preferences; ForceAddMessageToLog writes
    /// whatever the switch says.
    /// </summary>
    public class ErrorService : IErrorService
    {
        private const string LogFileEnabledKey = "LogFileEnabled";
        private static readonly object LogLock = new object();

        private readonly string logFilePath;

        public ErrorService(IFileHelper fileHelper)
        {
            logFilePath = fileHelper.GetLocalFilePath(Constants.LogFileName);
        }

        public bool LogFileIsEnabled()
        {
            return Preferences.Get(LogFileEnabledKey, false);
        }

        public void ToggleEnableLogging()
        {
            Preferences.Set(LogFileEnabledKey, !LogFileIsEnabled());
        }

        /// <summary>
        /// The whole log, or null when nothing has been logged.
        /// </summary>
        public string GetLog()
        {
            lock (LogLock)
            {
                if (!File.Exists(logFilePath))
                {
                    return null;
                }
                var log = File.ReadAllText(logFilePath);
                return string.IsNullOrEmpty(log) ? null : log;
            }
        }

        public bool ClearLog()
        {
            lock (LogLock)
            {
                try
                {
                    if (File.Exists(logFilePath))
                    {
                        File.Delete(logFilePath);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the exception's message; the log entry also holds the url, the reference
        /// number and the stack trace.
        /// </summary>
        public string BuildAndLogError(Exception ex, string source, string url = null, int errorReferenceNumber = 0, ErrorType errorType = ErrorType.Error)
        {
            var message = ex?.Message ?? Constants.APIErrorMessage.DefaultError;
            var details = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(url))
            {
                details.AppendLine($"Url: {url}");
            }
            if (ex?.InnerException != null)
            {
                details.AppendLine($"Inner: {ex.InnerException.Message}");
            }
            details.Append(ex?.StackTrace);
            Log(message, source, errorReferenceNumber, errorType, details.ToString(), false);
            return message;
        }

        /// <summary>
        /// Returns the message as given.
        /// </summary>
        public string BuildAndLogError(string message, string source, int errorReferenceNumber = 0, ErrorType errorType = ErrorType.Error)
        {
            Log(message, source, errorReferenceNumber, errorType, null, false);
            return message;
        }

        public string BuildStatusError(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.Unauthorized:
                    return Constants.APIErrorMessage.SessionExpired;
                case HttpStatusCode.NotFound:
                    return Constants.APIErrorMessage.RequestNotFound;
                default:
                    return Constants.APIErrorMessage.DefaultError;
            }
        }

        /// <summary>
        /// The message meant for the user, else the developer's, else the default message.
        /// </summary>
        public string BuildStatusError(ErrorResult errorResult)
        {
            if (!string.IsNullOrWhiteSpace(errorResult?.UserMessage))
            {
                return errorResult.UserMessage;
            }
            if (!string.IsNullOrWhiteSpace(errorResult?.DeveloperMessage))
            {
                return errorResult.DeveloperMessage;
            }
            return Constants.APIErrorMessage.DefaultError;
        }

        public void ForceAddMessageToLog(string message, string source, ErrorType errorType = ErrorType.Warning)
        {
            Log(message, source, 0, errorType, null, true);
        }

        /// <summary>
        /// Messages on Constants.APIErrorMessage.IgnoreErrorFile are left out of the file.
        /// </summary>
        private void Log(string message, string source, int errorReferenceNumber, ErrorType errorType, string details, bool force)
        {
            var entry = new StringBuilder();
            entry.Append($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{errorType}] {source}: {message}");
            if (errorReferenceNumber != 0)
            {
                entry.Append($" (reference {errorReferenceNumber})");
            }
            entry.AppendLine();
            if (!string.IsNullOrWhiteSpace(details))
            {
                entry.AppendLine(details.TrimEnd());
            }
            System.Diagnostics.Debug.Write(entry.ToString());

            if (!force && (!LogFileIsEnabled() || Constants.APIErrorMessage.IgnoreErrorFile.Contains(message)))
            {
                return;
            }

            lock (LogLock)
            {
                try
                {
                    File.AppendAllText(logFilePath, entry.ToString());
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine($"Unable to write the log: {e.Message}");
                }
            }
        }
    }
}
