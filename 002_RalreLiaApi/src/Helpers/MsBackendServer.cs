/*
 * Builds a RestClient for a fixed backend URL and checks it with a GET to its "/test" path; if the
 * direct test fails, it retries through the system default proxy. Failures are logged through the
 * given ApiClient, and the caller receives the client together with an error message.
 */
using RestSharp;
using System.Net;

namespace RalreLia.Api.Helpers
{
    internal static class MsBackendServer
    {
        /// <summary>
        /// Up to three test requests run in order, each only if the one before failed: first
        /// direct, then through the default web proxy with default credentials, then once more
        /// after that proxy is set again. client is always assigned, even when false is returned,
        /// so callers must check the result before using it.
        /// </summary>
        internal static bool TryGetBackendConnection(out RestClient client, ApiClient apiClient, out string errMessage)
        {
            errMessage = "";

            var baseUrl = "https://license.vendor.example/api";

            client = new RestClient(baseUrl);

            if (!TestBackendConnection(client, baseUrl, apiClient))
            {
                var proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = CredentialCache.DefaultCredentials;

                client.ConfigureWebRequest(wr => {wr.Proxy = proxy;});
            }

            if (!TestBackendConnection(client, baseUrl, apiClient))
            {
                var proxy = WebRequest.DefaultWebProxy;
                proxy.Credentials = CredentialCache.DefaultCredentials;
                
                proxy.IsBypassed(new System.Uri(baseUrl, System.UriKind.RelativeOrAbsolute));

                client.ConfigureWebRequest(wr => {wr.Proxy = proxy;});
            }

            if (!TestBackendConnection(client, baseUrl, apiClient))
            {
                // This is the only path that sets errMessage; on success it stays an empty string.
                errMessage = "Unable to establish a connection to the ACE Server";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false both for unsuccessful responses and for thrown exceptions, and logs either
        /// case through apiClient.
        /// </summary>
        internal static bool TestBackendConnection(RestClient restClient, string baseUrl, ApiClient apiClient)
        {
            try
            {
                var request = new RestRequest($"{baseUrl}/test", Method.GET);

                var response = restClient.Execute(request);

                if (!response.IsSuccessful)
                {
                    apiClient.LogError(response.ErrorException, "ACE Test Connection ");
                    return false;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                apiClient.LogError(ex, "ACE Test Connection ");
                return false;
            }
        }
    }
}
