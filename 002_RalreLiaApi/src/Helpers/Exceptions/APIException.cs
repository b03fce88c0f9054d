using System;

namespace RalreLia.Api.Helpers.Exceptions
{
    /// <summary>
    /// A failed server call.
    /// </summary>
    public class APIException : Exception
    {
    }
}
