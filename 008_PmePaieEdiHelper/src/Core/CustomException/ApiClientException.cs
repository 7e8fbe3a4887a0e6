/*
 * Exception carrying an HTTP status code and an error message; the message also becomes
 * Exception.Message, and the inner exception is kept.
 */
using System;
using System.Runtime.Serialization;

namespace PmePaieEdiHelper.Core.CustomException
{
    [Serializable]
    public class ApiClientException : Exception, ISerializable
    {
        public int HttpStatusCode;
        public string HttpErrorMessage;

        public ApiClientException(int HttpStatusCode, string HttpErrorMessage, Exception innerException) : base(
            HttpErrorMessage, innerException)
        {
            this.HttpStatusCode = HttpStatusCode;
            this.HttpErrorMessage = HttpErrorMessage;
        }
    }
}
