using System;

namespace RalreLia.Api.Helpers.Exceptions
{
    /// <summary>
    /// A failed server call, with the HTTP status code the server answered with.
    /// </summary>
    public class APIException : Exception
    {
        public int StatusCode { get; }

        public APIException(string message, int statusCode = 0, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }
    }
}
