/*
 * Wraps a RestSharp client for the RalreLia API, sends requests through it and writes optional
 * request, result, timing and error logs to a file. SetRestClient configures timeouts, certificate
 * handling and proxies, probes the server and then stores the client; Setup then turns on logging
 * and names the log file. Every request goes through one of the ExecuteTaskAsync overloads, which
 * time it, log it, raise the Api bad-request event for 400 replies with a readable message, and on
 * failure write an error entry and throw. All file writes share one lock, and failures while
 * writing the log are swallowed.
 */
using RalreLia.Api.Helpers;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serialization.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace RalreLia.Api;

public class ApiClient
{
    /// <summary>
    /// 15 minutes converted to milliseconds, 900000, applied to both the client and each request.
    /// </summary>
    private readonly int _timeout = (int)new TimeSpan(0, 15, 0).TotalMilliseconds;
    /// <summary>
    /// Serialises appends to the log file and the _Error file so that concurrent requests do not
    /// interleave or collide on the file handle.
    /// </summary>
    private readonly object _logLockObj = new();
    /// <summary>
    /// Stays empty until Setup runs, and every log method returns early while it is empty.
    /// </summary>
    private string _logfile = "";

    private bool _logException;
    private bool _logRequest;
    private bool _logRequestContent;
    private bool _logFunctionCall;
    private Api _api;
    public string InstanceName { get; set; }

    private RestClient Client { get; set; }

    /// <summary>
    /// Must run before SetAuthenticator and the Execute methods, because it is the only place
    /// Client and _api are assigned.
    /// </summary>
    internal void SetRestClient(RestClient client, Api api, string baseUrl, string userName)
    {
        // Setup later appends the log file name, so calling this after Setup would overwrite that
        // suffix.
        InstanceName = userName + " - ";
        client.Timeout = _timeout;
        client.ReadWriteTimeout = _timeout;
        if (ClientPolicy.IgnoreSslErrors)
        {
            // With IgnoreSslErrors set, every server certificate is accepted whatever its chain or
            // name.
            client.RemoteCertificateValidationCallback = (_, _, _, _) => true;
        }

        // With no explicit proxy and BypassProxy set, requests are sent directly, with no proxy at
        // all.
        if (string.IsNullOrWhiteSpace(ClientPolicy.UseProxy) && ClientPolicy.BypassProxy)
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultCredentials;
            proxy.IsBypassed(new Uri(baseUrl, UriKind.RelativeOrAbsolute));
            client.ConfigureWebRequest(wr =>
            {
                wr.Proxy = null;
            });
        }

        // UseProxy is either one of two keywords, compared case-insensitively, or a proxy address
        // passed to WebProxy.
        if (!string.IsNullOrWhiteSpace(ClientPolicy.UseProxy))
        {
            IWebProxy proxy;
            if (ClientPolicy.UseProxy.Equals("DefaultWebProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                proxy = WebRequest.DefaultWebProxy;
            }
            else if(ClientPolicy.UseProxy.Equals("SystemWebProxy", StringComparison.InvariantCultureIgnoreCase))
            {
                proxy = WebRequest.GetSystemWebProxy();
            }
            else
            {
                proxy = new WebProxy(ClientPolicy.UseProxy);
            }

            proxy.Credentials = CredentialCache.DefaultCredentials;
            if (ClientPolicy.BypassProxy)
            {
                proxy.IsBypassed(new Uri(baseUrl, UriKind.RelativeOrAbsolute));
            }
            client.ConfigureWebRequest(wr =>
            {
                wr.Proxy = proxy;
            });
        }

        // If the server cannot be reached with the settings above, requests fall back to the
        // default web proxy using the current user's credentials.
        if (!TestConnection(client, baseUrl))
        {
            //try using Default Proxy
            IWebProxy proxy1 = WebRequest.DefaultWebProxy;
            proxy1.Credentials = CredentialCache.DefaultCredentials;
            client.ConfigureWebRequest(wr =>
            {
                wr.Proxy = proxy1;
            });
        }
        // A second failed probe reapplies the default proxy; nothing is tested after that, so
        // Client is stored whether or not the server answered.
        if (!TestConnection(client, baseUrl))
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultCredentials;
            proxy.IsBypassed(new Uri(baseUrl, UriKind.RelativeOrAbsolute));
            client.ConfigureWebRequest(wr =>
            {
                wr.Proxy = proxy;
            });
        }
        Client = client;
        _api = api;
    }

    /// <summary>
    /// Probes the server with a GET on baseUrl plus "/0/version" and treats any unsuccessful status
    /// or thrown exception as unreachable. Before Setup has set a log file, its failure logging
    /// writes nothing.
    /// </summary>
    internal bool TestConnection(RestClient restClient, string baseUrl)
    {
        try
        {
            RestRequest request = new(baseUrl + "/0/version", Method.GET, DataFormat.Json);
            IRestResponse response = restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                LogException(response, request);
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            LogError(e);
            return false;
        }
    }

    /// <summary>
    /// Client is null until SetRestClient has run, so calling this earlier throws.
    /// </summary>
    internal void SetAuthenticator(JwtAuthenticator authenticator)
    {
        Client.Authenticator = authenticator;
    }

    /// <summary>
    /// Returns null for content that is not valid JSON, so callers only need a null check before
    /// reading Header.
    /// </summary>
    private static MsMessage ParseMsMessage(string content)
    {
        try
        {
            return JsonConvert.DeserializeObject<MsMessage>(content);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Typed variant: runs the request and deserializes the reply into T. Failed replies for the
    /// Account/CheckMessages resource skip the error step and are returned without throwing.
    /// </summary>
    internal async Task<IRestResponse<T>> ExecuteTaskAsync<T>(RestRequest request, MethodBase method, bool notFoundOk = false)
    {
        request.Timeout = _timeout;
        request.ReadWriteTimeout = _timeout;

        Stopwatch stopwatch = null;
        if (_logFunctionCall)
        {
            stopwatch = Stopwatch.StartNew();
        }

        if (_logRequest)
        {
            LogRequest(request);
        }

        // Network failures here propagate unlogged, because the try in ExecuteTaskWithRetryAsync
        // wraps only the untyped overload.
        IRestResponse<T> response = await Client.ExecuteAsync<T>(request);

        if (_logRequest)
        {
            LogTaskResult(response);
        }
        // An allowed 404 is returned before the bad-request and error handling, so the caller
        // receives it as a response rather than an exception.
        if (notFoundOk && response.StatusCode == HttpStatusCode.NotFound)
        {
            return response;
        }

        if (response.StatusCode == HttpStatusCode.BadRequest && !string.IsNullOrWhiteSpace(response.Content))
        {
            // The event fires only when the body parses and carries a non-blank Header, and it
            // fires before the error step below, so subscribers are told even when an exception
            // follows.
            MsMessage ms = ParseMsMessage(response.Content);
            if (ms != null && !string.IsNullOrWhiteSpace(ms.Header))
            {
                _api.RaiseBadRequestReceived(new BadRequestMsMessageArgs(ms));
            }
        }

        // LogError always throws in this call, so an unsuccessful reply becomes an exception only
        // when logException was enabled in Setup; otherwise the failed response is returned to the
        // caller.
        if (!response.IsSuccessful && _logException && !request.Resource.Equals("Account/CheckMessages"))
        {
            // Request and result are written here only if per-request logging did not already
            // write them.
            if (!_logRequest)
            {
                LogRequest(request);
            }

            if (!_logRequest)
            {
                LogTaskResult(response);
            }

            LogError(response, request);
            LogMessage(" ");
        }
        if (_logFunctionCall)
        {
            LogFunctionCall(response, method, stopwatch);
        }

        return response;
    }

    /// <summary>
    /// Same flow as the typed overload but returns the raw response and passes the token so a
    /// running request can be cancelled; there is no CheckMessages exemption.
    /// </summary>
    internal async Task<IRestResponse> ExecuteTaskAsync(RestRequest request, MethodBase method, CancellationToken cancellationToken, bool notFoundOk = false)
    {
        request.Timeout = _timeout;
        request.ReadWriteTimeout = _timeout;

        Stopwatch stopwatch = null;
        if (_logFunctionCall)
        {
            stopwatch = Stopwatch.StartNew();
        }

        if (_logRequest)
        {
            LogRequest(request);
        }

        IRestResponse response = await Client.ExecuteAsync(request, cancellationToken);

        if (_logRequest)
        {
            LogTaskResult(response);
        }
        if (notFoundOk && response.StatusCode == HttpStatusCode.NotFound)
        {
            return response;
        }

        if (response.StatusCode == HttpStatusCode.BadRequest && !string.IsNullOrWhiteSpace(response.Content))
        {
            MsMessage ms = ParseMsMessage(response.Content);
            if (ms != null && !string.IsNullOrWhiteSpace(ms.Header))
            {
                _api.RaiseBadRequestReceived(new BadRequestMsMessageArgs(ms));
            }
        }

        if (!response.IsSuccessful && _logException)
        {
            if (!_logRequest)
            {
                LogRequest(request);
            }

            if (!_logRequest)
            {
                LogTaskResult(response);
            }

            LogError(response, request);
            LogMessage(" ");
        }
        if (_logFunctionCall)
        {
            LogFunctionCall(response, method, stopwatch);
        }

        return response;
    }

    /// <summary>
    /// Untyped overload without cancellation; ExecuteTaskWithRetryAsync builds on it.
    /// </summary>
    internal async Task<IRestResponse> ExecuteTaskAsync(RestRequest request, MethodBase method, bool notFoundOk = false)
    {
        request.Timeout = _timeout;
        request.ReadWriteTimeout = _timeout;

        Stopwatch stopwatch = null;
        if (_logFunctionCall)
        {
            stopwatch = Stopwatch.StartNew();
        }

        if (_logRequest)
        {
            LogRequest(request);
        }

        IRestResponse response = await Client.ExecuteAsync(request);

        if (_logRequest)
        {
            LogTaskResult(response);
        }
        if (notFoundOk && response.StatusCode == HttpStatusCode.NotFound)
        {
            return response;
        }

        if (response.StatusCode == HttpStatusCode.BadRequest && !string.IsNullOrWhiteSpace(response.Content))
        {
            MsMessage ms = ParseMsMessage(response.Content);
            if (ms != null && !string.IsNullOrWhiteSpace(ms.Header))
            {
                _api.RaiseBadRequestReceived(new BadRequestMsMessageArgs(ms));
            }
        }

        if (!response.IsSuccessful && _logException)
        {
            if (!_logRequest)
            {
                LogRequest(request);
            }

            if (!_logRequest)
            {
                LogTaskResult(response);
            }

            LogError(response, request);
            LogMessage(" ");
        }
        if (_logFunctionCall)
        {
            LogFunctionCall(response, method, stopwatch);
        }
        return response;
    }

    /// <summary>
    /// With the default retryCount of 3 a request is tried at most three times: failures leave 2
    /// and then 1, so both retry, and the third failure leaves 0 and is rethrown. Any exception
    /// counts, including the Unauthorized and Application exceptions thrown by LogError.
    /// </summary>
    internal async Task<IRestResponse> ExecuteTaskWithRetryAsync(RestRequest request, MethodBase method, bool notFoundOk = false, int retryCount = 3)
    {
        try
        {
            return await ExecuteTaskAsync(request, method, notFoundOk);
        }
        catch (Exception e)
        {
            if (--retryCount > 0)
            {
                // Each retry is recorded in the _Error file with the attempts left and the calling
                // type's name.
                LogError(e, $"Retrying ({retryCount}) " + method.ReflectedType?.FullName);
                return await ExecuteTaskWithRetryAsync(request, method, notFoundOk, retryCount);
            }
            else
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Log file name without extension is appended to InstanceName, giving for example "user - api"
    /// for user "user" and file "api.log".
    /// </summary>
    internal void Setup(string logfile, bool logException, bool logRequest, bool logRequestContent, bool logFunctionCall)
    {
        string instanceName = Path.GetFileNameWithoutExtension(logfile);
        InstanceName += instanceName;
        lock (_logLockObj)
        {
            _logfile = logfile;
        }
        _logException = logException;
        _logRequest = logRequest;
        _logRequestContent = logRequestContent;
        _logFunctionCall = logFunctionCall;
    }

    /// <summary>
    /// Writes one tab-separated timing line per call: date, seconds, response size and a short
    /// method name.
    /// </summary>
    private void LogFunctionCall(IRestResponse response, MethodBase method, Stopwatch stopwatch)
    {
        if (method.ReflectedType == null) return;
        if (method.ReflectedType.FullName == null) return;

        string functionName = method.ReflectedType.FullName;

        // Reduces a reflected type name such as
        // "RalreLia.Api.Projects.Accounts+<CheckMessagesAsync>d__5" to
        // "RalreLia.Api.Projects.Accounts+<CheckMessagesAsync", then the replacements below give
        // "Projects.Accounts.CheckMessagesAsync"; generic arity markers up to three are removed
        // too.
        if (functionName.LastIndexOf('>') > 0)
        {
            functionName = functionName.Substring(0, functionName.LastIndexOf('>'));
        }

        functionName = functionName.Replace("+<", ".").Replace("`1", "").Replace("`2", "").Replace("`3", "");
        functionName = functionName.Replace("RalreLia.Api.", "");
        // Calls to the message polling method are not timed in the log.
        if (functionName.Equals("Projects.Accounts.CheckMessagesAsync", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Counts UTF-16 bytes, two per character, so 512 characters of content show as 1.0 Kb.
        double kb = System.Text.Encoding.Unicode.GetByteCount(response.Content) / 1024.0;

        string date = DateTime.Now.ToString(StaticStrings.UniversalDateFormat);

        string message =
            $"{date}\t\t{stopwatch.Elapsed.TotalSeconds:F1}\tSec\t{kb:F1}\tKb\t{functionName}\t\t{response.ResponseUri.AbsolutePath}";

        LogMessage(message);
    }

    private void LogRequest(RestRequest request)
    {
        LogMessage(
            $"{DateTime.Now:u}\tRequest\t:\t{Client.BaseUrl}/{request.Resource} : {request.Method}");
        if (_logRequestContent)
        {
            foreach (Parameter parameter in request.Parameters)
            {
                // Authorization and Accept parameters are left out of request logs.
                if (parameter.Name == "Authorization" || parameter.Name == "Accept") continue;

                LogMessage($"\t\t{parameter.Type} : {parameter.Name} : {parameter.Value}");
            }
            LogMessage(" ");
        }
    }

    private void LogTaskResult(IRestResponse response)
    {
        LogMessage($"{DateTime.Now:u}\tResult\t:\t{response.StatusCode}");
        if (_logRequestContent)
        {
            if (!string.IsNullOrEmpty(response.Content))
            {
                LogMessage($"\tContent:\t{response.Content}");
            }
            LogMessage(" ");
        }
    }

    /// <summary>
    /// Writes the full exception entry, then unless reThrowError is false throws:
    /// UnauthorizedAccessException for 401, a plain Exception with the body for 404, and otherwise
    /// an ApplicationException that wraps the transport exception and lists status, error, content
    /// and request parameters.
    /// </summary>
    private void LogError(IRestResponse response, RestRequest request, bool reThrowError = true)
    {
        LogException(response, request);
        if (!reThrowError) return;

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            LogMessage("\t---->>> Unauthorized <<<----");
            throw new UnauthorizedAccessException("Unauthorized: " + response.Content);
        }
        if (response.StatusCode == HttpStatusCode.NotFound)
        {
            LogMessage("\t---->>> 404 Not Found <<<----");
            throw new Exception(response.Content);
        }
        string message =
            $"\r\nStatus:\t{response.StatusCode}\r\nError:\t{response.ErrorMessage}\r\nContent:\t{response.Content}\r\n";
        message +=
            $"Request:\t{Client.BaseUrl}/{request.Resource} : {request.Method}\r\n";

        foreach (Parameter parameter in request.Parameters)
        {
            if (parameter.Name == "Authorization" || parameter.Name == "Accept") continue;

            message += $"\t{parameter.Type} : {parameter.Name} : {parameter.Value}\r\n";
        }
        message += $"\r\nException:\r\n{response.ErrorException}";

        throw new ApplicationException(message, response.ErrorException);
    }

    /// <summary>
    /// Appends one line, opening and closing the file on each call; any message mentioning
    /// Account/CheckMessages is dropped.
    /// </summary>
    public void LogMessage(string message)
    {
        if (message.Contains("Account/CheckMessages")) return;
        if (_logfile == "") return;

        try
        {
            lock (_logLockObj)
            {
                using (StreamWriter consoleOutputWriter = new(_logfile, true))
                {
                    consoleOutputWriter.WriteLine(message);
                    consoleOutputWriter.Close();
                }
            }
        }
        catch
        {
            //Eat the exception
        }
    }

    /// <summary>
    /// Writes to a sibling file with "_Error" before the extension, so "C:\logs\api.log" gives
    /// "C:\logs\api_Error.log"; the inner exception is repeated separately when present.
    /// </summary>
    public void LogError(Exception exception, string callingFunction = "")
    {
        if (_logfile == "") return;

        //write Error to seperate error log
        FileInfo fileNameInfo = new(_logfile);

        string errorLogFile = fileNameInfo.Name.Remove(fileNameInfo.Name.LastIndexOf(fileNameInfo.Extension));
        errorLogFile = fileNameInfo.DirectoryName + "\\" + errorLogFile + "_Error" + fileNameInfo.Extension;

        string message = "";
        message += DateTime.Now.ToString(StaticStrings.UniversalDateFormat);
        message += "\r\nError: " + callingFunction + "\r\n";
        message +=
            $"Exception: \r\n{exception}\r\n";
        if (exception.InnerException != null)
        {
            message +=
                $"Inner Exception: \r\n{exception.InnerException}\r\n";
        }

        try
        {
            lock (_logLockObj)
            {
                using (StreamWriter consoleOutputWriter = new(errorLogFile, true))
                {
                    consoleOutputWriter.WriteLine(message);
                    consoleOutputWriter.Close();
                }
            }
        }
        catch
        {
            //Eat the exception
        }
    }

    /// <summary>
    /// Writes the request, its parameters except Authorization, its body and the full response to
    /// the same _Error file, with each entry ending in a dashed separator line. Client may still be
    /// null here during the connection probe, hence the null-conditional access.
    /// </summary>
    public void LogException(IRestResponse response, RestRequest request)
    {
        if (_logfile == "") return;

        //write Error to seperate error log
        FileInfo fileNameInfo = new(_logfile);

        string errorLogFile = fileNameInfo.Name.Remove(fileNameInfo.Name.LastIndexOf(fileNameInfo.Extension));
        errorLogFile = fileNameInfo.DirectoryName + "\\" + errorLogFile + "_Error" + fileNameInfo.Extension;

        string message = "";
        message += $"{DateTime.Now:u}\tException:\r\n";
        message +=
            $"Request:\t{Client?.BaseUrl}/{request.Resource} : {request.Method}\r\n";

        foreach (Parameter parameter in request.Parameters)
        {
            if (parameter.Name == "Authorization") continue;
            message += $"\t{parameter.Type} : {parameter.Name} : {parameter.Value}\r\n";
        }
        message += $"\tBody\r\n{request.Body}\r\n\r\n\r\n";

        message += $"Response:\r\n";
        message += $"\tStatus:\t{response.StatusCode}\r\n";
        message += $"\tError:\t{response.ErrorMessage}\r\n";
        message += $"\tContent:\t{response.Content}\r\n";
        message += $"\tException:\r\n\r\n{response.ErrorException}\r\n";
        message += "--------------------------------------------------\r\n\r\n";

        try
        {
            lock (_logLockObj)
            {
                using (StreamWriter consoleOutputWriter = new(errorLogFile, true))
                {
                    consoleOutputWriter.WriteLine(message);
                    consoleOutputWriter.Close();
                }
            }
        }
        catch
        {
            //Eat the exception
        }
    }
}
