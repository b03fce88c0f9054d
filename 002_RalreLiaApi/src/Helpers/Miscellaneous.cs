/*
 * Posts newsletter sign-up JSON to the backend that MsBackendServer resolves and reports the
 * outcome as a bool.
 */
using System;
using System.Threading.Tasks;
using RestSharp;

namespace RalreLia.Api.Helpers
{
    public class Miscellaneous
    {
        public async Task<bool> NewsletterSignUpAsync(string signUpJson, ApiClient apiClient)
        {
            try
            {
                // Returns false when no backend connection can be made, and the catch turns any
                // exception into false as well.
                if (!MsBackendServer.TryGetBackendConnection(out var restClient, apiClient, out _))
                {
                    return false;
                }

                var request = new RestRequest("Miscellaneous/1/NewsletterSignUp", Method.POST);
                request.AddJsonBody(signUpJson);

                var response = await restClient.ExecuteAsync(request);

                return response.IsSuccessful;
            }
            catch
            {
                return false;
            }
        }
    }
}
