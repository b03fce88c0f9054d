/*
 * Holds one log entry: timestamp, level, logger, message and exception text, plus request details
 * such as HTTP method, controller, action, URL, query string and user identity.
 */
using System;

namespace RalreLia.Shared.Project.Configuration;

public class LogFileLine
{
    public int ErrorId { get; set; }

    public DateTime? Logged { get; set; }

    public string LogLevel { get; set; }
    public string Logger { get; set; }
    public string Message { get; set; }
    public string Exception { get; set; }
    public string Method { get; set; }
    public string Controller { get; set; }
    public string Action { get; set; }
    public string AuthType { get; set; }
    public string Url { get; set; }
    public string QueryString { get; set; }
    public string UserIdentity { get; set; }
}
