/*
 * Contract for the error log: checking, toggling, reading and clearing it, and building error text
 * from exceptions, plain messages, HTTP status codes or ErrorResult values.
 */
using RenviTro.Dtos;
using RenviTro.Models;
using System;
using System.Net;

namespace RenviTro.Services
{
    public interface IErrorService
    {

        bool LogFileIsEnabled();
        void ToggleEnableLogging();
        string GetLog();
        bool ClearLog();

        /// <summary>
        /// Both BuildAndLogError overloads return a string; errorReferenceNumber defaults to 0 and
        /// the type to Error, whereas ForceAddMessageToLog defaults to Warning.
        /// </summary>
        string BuildAndLogError(Exception ex, string source, string url = null, int errorReferenceNumber = 0, ErrorType errorType = ErrorType.Error);
        string BuildAndLogError(string message, string source, int errorReferenceNumber = 0, ErrorType errorType = ErrorType.Error);
        string BuildStatusError(HttpStatusCode statusCode);
        string BuildStatusError(ErrorResult errorResult);

        void ForceAddMessageToLog(string message, string source, ErrorType errorType = ErrorType.Warning);
    }
}
