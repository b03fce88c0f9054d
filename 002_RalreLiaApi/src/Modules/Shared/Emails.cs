using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Registry;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Shared
{
    /// <summary>
    /// Used to seamlessly integrate into various parts of the MS APIs emailing functionality
    /// </summary>
    public class Emails
    {
        #region Email API

        /// <summary>
        /// Sends an email to a list of users, with a shortcut containing a link of the current page.
        /// <para>This method will only work if the user is already logged in via the Okta identity provider.</para>
        /// </summary>
        /// <param name="moduleId">The current module Id</param>
        /// <param name="sendToUserNames">List of user names that the email(s) will be sent to</param>
        /// <param name="messageToUsers">Custom message to appear in the email(s)</param>
        /// <param name="shortcutFile">The shortcut file formatted properly to be used in an email</param>
        /// <returns>A message of success or failure and other details</returns>
        public MsMessage ShareShortcutViaEmail(int moduleId, List<string> sendToUserNames, string messageToUsers, MsShortcutFileFormat shortcutFile)
            => ShareShortcutViaEmailAsync((ModuleType)moduleId, sendToUserNames, messageToUsers, shortcutFile).Result;

        /// <summary>
        /// Sends an email to a list of users, with a shortcut containing a link of the current page.
        /// <para>This method will only work if the user is already logged in via the Okta identity provider.</para>
        /// </summary>
        /// <param name="module">The current module Id</param>
        /// <param name="sendToUserNames">List of user names that the email(s) will be sent to</param>
        /// <param name="messageToUsers">Custom message to appear in the email(s)</param>
        /// <param name="shortcutFile">The shortcut file formatted properly to be used in an email</param>
        /// <returns>A message of success or failure and other details</returns>
        public async Task<MsMessage> ShareShortcutViaEmailAsync(ModuleType module, List<string> sendToUserNames, string messageToUsers, MsShortcutFileFormat shortcutFile)
        {
            // DataFormat.Json makes AddJsonBody send application/json. The sync wrapper above
            // casts the int moduleId to ModuleType without checking that the value is defined.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Email/Share/Shortcut", Method.POST, DataFormat.Json);
            // Only ShortcutFile is set on the body, so the same ShareViaEmail type serves both the
            // shortcut and items routes with the other member left unset.
            ShareViaEmail body = new(sendToUserNames, messageToUsers) { ShortcutFile = shortcutFile };
            restRequest.AddJsonBody(body);

            // The current method is passed along, presumably for the client's logging or error
            // reporting. Failures surface through the response rather than as exceptions here.
            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            // Data is null when the response could not be deserialized into MsMessage, including
            // on network errors or non-JSON error bodies. Callers must handle a null result.
            return restResponse.Data;
        }

        /// <summary>
        /// Sends an email to a list of users, with instances of item(s) from the passed instanceIds. These items from the instanceIds
        /// either have the name of the item, or have the item ID for devices
        /// <para>This method will only work if the user is already logged in via the Okta identity provider.</para>
        /// </summary>
        /// <param name="moduleId">The current module Id</param>
        /// <param name="sendToUserNames">List of user names that the email(s) will be sent to</param>
        /// <param name="messageToUsers">Additional message to attach to the email</param>
        /// <param name="instanceIds">List of instance ids of the item(s)</param>
        /// <returns>A message of success or failure and other details</returns>
        public MsMessage ShareItemsViaEmail(int moduleId, List<string> sendToUserNames, string messageToUsers, List<int> instanceIds)
            => ShareItemsViaEmailAsync((ModuleType)moduleId, sendToUserNames, messageToUsers, instanceIds).Result;

        /// <summary>
        /// Sends an email to a list of users, with instances of item(s) from the passed instanceIds. These items from the instanceIds
        /// either have the name of the item, or have the item ID for devices
        /// <para>This method will only work if the user is already logged in via the Okta identity provider.</para>
        /// </summary>
        /// <param name="module">The current module Id</param>
        /// <param name="sendToUserNames">List of user names that the email(s) will be sent to</param>
        /// <param name="messageToUsers">Additional message to attach to the email</param>
        /// <param name="instanceIds">List of instance ids of the item(s)</param>
        /// <returns>A message of success or failure and other details</returns>
        public async Task<MsMessage> ShareItemsViaEmailAsync(ModuleType module, List<string> sendToUserNames, string messageToUsers, List<int> instanceIds)
        {
            // The route prefix comes from the module, so an undefined ModuleType produced by the
            // int overloads' cast goes to whatever route name that value maps to.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Email/Share/Items", Method.POST, DataFormat.Json);
            // Only InstanceIds is set. The server tells this apart from a shortcut share by the
            // route, not by the body.
            ShareViaEmail body = new(sendToUserNames, messageToUsers) { InstanceIds = instanceIds };
            restRequest.AddJsonBody(body);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Get an email template from the Email_Templates table based on the search that's passed in
        /// </summary>
        /// <param name="moduleId">Id of the current module</param>
        /// <param name="emailId">Value of EmailID in the Email_Templates table</param>
        /// <param name="emailName">Value of EmailName in the Email_Templates table</param>
        /// <param name="internalName">Value of InternalName in the Email_Templates table</param>
        /// <returns>A specified email template</returns>
        public MsEmailTemplate GetEmailTemplate(int moduleId, int emailId, string emailName, string internalName)
            => GetEmailTemplateAsync((ModuleType)moduleId, emailId, emailName, internalName).Result;

        /// <summary>
        /// Get an email template from the Email_Templates table based on the search that's passed in
        /// </summary>
        /// <param name="module">The current module type</param>
        /// <param name="emailId">Value of EmailID in the Email_Templates table</param>
        /// <param name="emailName">Value of EmailName in the Email_Templates table</param>
        /// <param name="internalName">Value of InternalName in the Email_Templates table</param>
        /// <returns>A specified email template</returns>
        public async Task<MsEmailTemplate> GetEmailTemplateAsync(ModuleType module, int emailId, string emailName, string internalName)
        {
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Email/Template/Get", Method.POST, DataFormat.Json);
            // The search criteria travel as headers, not in the body, even though this is a POST.
            // The emailId is always sent, so a zero id is sent as "0" rather than omitted.
            restRequest.AddHeader("emailId", emailId.ToString());
            // Header values come straight from the arguments. Which of the three criteria the
            // server uses when several are given is decided server side.
            restRequest.AddHeader("emailName", emailName);
            restRequest.AddHeader("internalName", internalName);

            // The untyped overload is used because the body is deserialized manually with
            // Newtonsoft on the next line, not by RestSharp.
            IRestResponse response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            // The raw body is deserialized directly, whatever the status code. An empty body
            // yields null, and an error body either yields a template with default fields or
            // throws a JsonException. Callers should not assume a non-null template.
            return JsonConvert.DeserializeObject<MsEmailTemplate>(response.Content);
        }

        /// <summary>
        /// Given a list of item(s) ID(s) or instance ID(s) it cancels pending emails by template ID
        /// </summary>
        /// <param name="moduleId">Current module ID</param>
        /// <param name="ids">List of instance ID(s) or list of item ID(s)</param>
        /// <param name="emailTemplateId">Email Template ID to be cancelled</param>
        /// <returns>Boolean whether status was cancelled or not</returns>
        public bool CancelEmailByTemplateId(int moduleId, List<int> ids, int emailTemplateId)
            => CancelEmailByTemplateIdAsync((ModuleType)moduleId, ids, emailTemplateId).Result;

        /// <summary>
        /// Given a list of item(s) ID(s) or instance ID(s) it cancels pending emails by template ID
        /// </summary>
        /// <param name="module">Current module type</param>
        /// <param name="ids">List of instance ID(s) or list of item ID(s)</param>
        /// <param name="emailTemplateId">Email Template ID to be cancelled</param>
        /// <returns>Boolean whether status was cancelled or not</returns>
        public async Task<bool> CancelEmailByTemplateIdAsync(ModuleType module, List<int> ids, int emailTemplateId)
        {
            // DELETE with a JSON body. Some proxies or servers drop bodies on DELETE, so the ids
            // depend on the body reaching the server.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Cancel/Email/ByTemplateId", Method.DELETE, DataFormat.Json);

            // The bare id list is the whole body, and the template id goes in a header. Both are
            // needed for the cancel to target the right queued emails. An empty list still sends a
            // request.
            restRequest.AddJsonBody(ids);
            // The template id is sent as its decimal string in the templateId header, for example
            // 42 becomes "42".
            restRequest.AddHeader("templateId", emailTemplateId.ToString());

            IRestResponse<MsMessage> response = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            // Only the transport and status outcome is returned: true for a completed request with
            // a 2xx status. Any MsMessage in the body is ignored, so a server that reports failure
            // inside a 2xx reply still yields true.
            return response.IsSuccessful;
        }

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="moduleId">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="emailTemplateId">Id of the email template to utilize</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public MsMessage SendByTemplateId(int moduleId, List<int> ids, int emailTemplateId, EmailOptions emailOptions)
            => SendByTemplateIdAsync((ModuleType)moduleId, ids, emailTemplateId, emailOptions).Result;

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="module">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="emailTemplateId">Id of the email template to utilize</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public async Task<MsMessage> SendByTemplateIdAsync(ModuleType module, List<int> ids, int emailTemplateId, EmailOptions emailOptions)
        {
            // Every queued send shares this pattern: module route prefix, ids merged into
            // EmailOptions as the body, and the selector in a header or path. The sync wrappers
            // block on Result, so faults arrive wrapped in AggregateException.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/ByTemplateId", Method.POST, DataFormat.Json);

            // Appends the ids to the caller's own EmailOptions.Ids list instead of a copy. Reusing
            // one options object for a second call sends the earlier ids again, so a call with ids
            // [3, 4] after one with [1, 2] posts [1, 2, 3, 4]. The emailOptions argument and its
            // Ids list must not be null, or this line throws before any request is built.
            emailOptions.Ids.AddRange(ids);
            // The options object, now holding the ids, is serialized by RestSharp as the JSON
            // body.
            restRequest.AddJsonBody(emailOptions);

            // The template id is sent as a header, not in the body, so EmailOptions never carries
            // it.
            restRequest.AddHeader("templateId", emailTemplateId.ToString());

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="moduleId">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="emailTemplateName">EmailName in the Email_Templates table</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public MsMessage SendByTemplate(int moduleId, List<int> ids, string emailTemplateName, EmailOptions emailOptions)
            => SendByTemplateAsync((ModuleType)moduleId, ids, emailTemplateName, emailOptions).Result;

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="module">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="emailTemplateName">EmailName in the Email_Templates table</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public async Task<MsMessage> SendByTemplateAsync(ModuleType module, List<int> ids, string emailTemplateName, EmailOptions emailOptions)
        {
            // The ByTemplateName route is selected by the templateName header below. The path
            // itself carries no name.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/ByTemplateName", Method.POST, DataFormat.Json);

            // Same rule as the template-id send. The ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(ids);
            restRequest.AddJsonBody(emailOptions);

            // The template name is sent as a header. Header values must be plain ASCII without
            // line breaks for the request to be sent.
            restRequest.AddHeader("templateName", emailTemplateName);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="moduleId">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="buttonId">ButtonID in the Email_Templates table</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public MsMessage SendByButtonId(int moduleId, List<int> ids, int buttonId, EmailOptions emailOptions)
            => SendByButtonIdAsync((ModuleType)moduleId, ids, buttonId, emailOptions).Result;

        /// <summary>
        /// Sends a processed email to be sent out. Passing a list of instanceIds places an entry into the Email_Queue table that 
        /// corresponds to a schedule, computer, console, or screen. Passing a list of itemIds places an entry into the Email_Queue
        /// table that corresponds to a deployment unit
        /// </summary>
        /// <param name="module">Id of the module</param>
        /// <param name="ids">List of instance Id's or item Id's to send this email to</param>
        /// <param name="buttonId">ButtonID in the Email_Templates table</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public async Task<MsMessage> SendByButtonIdAsync(ModuleType module, List<int> ids, int buttonId, EmailOptions emailOptions)
        {
            // The ByButton route. The body is built from the options after the ids are merged in.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/ByButton", Method.POST, DataFormat.Json);

            // Same rule as the template-id send. The ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(ids);
            // Unlike the other send methods, the options are serialized here with Newtonsoft's
            // default settings, and the resulting string is handed to the request as its body. Any
            // Newtonsoft attributes on EmailOptions decide this body's shape. Keep it consistent
            // with what the ByButton route expects if this step is changed.
            string jsonString = JsonConvert.SerializeObject(emailOptions);
            restRequest.AddJsonBody(jsonString);

            // The button id is sent as its decimal string in the buttonId header.
            restRequest.AddHeader("buttonId", buttonId.ToString());

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends a batch of pre-built Survey emails
        /// </summary>
        /// <param name="moduleId">The module type ID</param>
        /// <param name="surveyId">The survey ID to identify the survey</param>
        /// <param name="emailTypeName">The type of email to send. EG. ANNOUNCE, DUE, etc</param>
        /// <param name="instanceIds">The list of ExtraTech IDs the survey is being sent for</param>
        /// <param name="emailOptions">The options to send the email with</param>
        /// <returns>An MS Message about the survey sending</returns>
        public MsMessage SendSurveyEmails(int moduleId, List<int> instanceIds, int surveyId, string emailTypeName, EmailOptions emailOptions)
            => SendSurveyEmailsAsync((ModuleType)moduleId, instanceIds, surveyId, emailTypeName, emailOptions).Result;

        /// <summary>
        /// Sends a batch of pre-built Survey emails
        /// </summary>
        /// <param name="module">The module type ID</param>
        /// <param name="surveyId">The survey ID to identify the survey</param>
        /// <param name="emailTypeName">The type of email to send. EG. ANNOUNCE, DUE, etc</param>
        /// <param name="instanceIds">The list of ExtraTech IDs the survey is being sent for</param>
        /// <param name="emailOptions">The options to send the email with</param>
        /// <returns>An MS Message about the survey sending</returns>
        public async Task<MsMessage> SendSurveyEmailsAsync(ModuleType module, List<int> instanceIds, int surveyId, string emailTypeName, EmailOptions emailOptions)
        {
            // The survey id and email type name are placed straight into the URL path without
            // escaping. The type name (for example ANNOUNCE or DUE) must be a single path segment,
            // so a value containing a slash or other reserved character changes the route that is
            // called.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/Survey/{surveyId}/{emailTypeName}", Method.POST) { RequestFormat = DataFormat.Json };

            // Same rule as the template-id send. The instance ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(instanceIds);
            restRequest.AddJsonBody(emailOptions);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends test sign off email notifications related to the passed test result IDs
        /// </summary>
        /// <param name="moduleId">The module type ID</param>
        /// <param name="testResultIds">List of test result IDs that the emails correspond to</param>
        /// <param name="emailTypeName">Email type to send</param>
        /// <param name="emailOptions">Options for sending the email</param>
        /// <returns>MS Message of success</returns>
        public MsMessage SendTestSignOffEmails(int moduleId, List<int> testResultIds, string emailTypeName, EmailOptions emailOptions)
            => SendTestSignOffEmailsAsync((ModuleType)moduleId, testResultIds, emailTypeName, emailOptions).Result;

        /// <summary>
        /// Sends test sign off email notifications related to the passed test result IDs
        /// </summary>
        /// <param name="module">The module type ID</param>
        /// <param name="testResultIds">List of test result IDs that the emails correspond to</param>
        /// <param name="emailTypeName">Email type to send</param>
        /// <param name="emailOptions">Options for sending the email</param>
        /// <returns>MS Message of success</returns>
        public async Task<MsMessage> SendTestSignOffEmailsAsync(ModuleType module, List<int> testResultIds, string emailTypeName, EmailOptions emailOptions)
        {
            // The email type name becomes a raw path segment of the route. It must not contain
            // characters that alter the path, such as a slash.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/TestSignOff/{emailTypeName}", Method.POST) { RequestFormat = DataFormat.Json };

            // Same rule as the template-id send. The test result ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(testResultIds);
            restRequest.AddJsonBody(emailOptions);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends self schedule emails for instance IDs for non-deployment unit modules. New entries need to be appended to the Email_Queue table
        /// EG. Parent table with be Screen_Instance Table, ParentView with have an _V version of this ex: Screen_Instance_V
        /// </summary>
        /// <param name="moduleId">The module type ID</param>
        /// <param name="instanceIds">The list of instance IDs that the nearby self schedule emails need to be sent for</param>
        /// <param name="emailTypeName">The type of email to find</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public MsMessage SendSelfScheduleEmailsByModule(int moduleId, List<int> instanceIds, string emailTypeName, EmailOptions emailOptions)
            => SendSelfScheduleEmailsByModuleAsync((ModuleType)moduleId, instanceIds, emailTypeName, emailOptions).Result;

        /// <summary>
        /// Sends self schedule emails for instance IDs for non-deployment unit modules. New entries need to be appended to the Email_Queue table
        /// EG. Parent table with be Screen_Instance Table, ParentView with have an _V version of this ex: Screen_Instance_V
        /// </summary>
        /// <param name="module">The module type ID</param>
        /// <param name="instanceIds">The list of instance IDs that the nearby self schedule emails need to be sent for</param>
        /// <param name="emailTypeName">The type of email to find</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public async Task<MsMessage> SendSelfScheduleEmailsByModuleAsync(ModuleType module, List<int> instanceIds, string emailTypeName, EmailOptions emailOptions)
        {
            // The email type name becomes a raw path segment of the route. It must not contain
            // characters that alter the path, such as a slash.
            RestRequest restRequest = new($"{module.GetModuleRouteName()}/Send/Email/SelfSchedule/{emailTypeName}", Method.POST) { RequestFormat = DataFormat.Json };

            // Same rule as the template-id send. The instance ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(instanceIds);
            restRequest.AddJsonBody(emailOptions);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }

        /// <summary>
        /// Sends self schedule emails for instance IDs related to deployment units. New entries need to be appended to the Email_Queue table
        /// </summary>
        /// <param name="deployUnitIds">The list of deployment unit IDs that the nearby self schedule emails need to be sent for</param>
        /// <param name="emailTypeName">The type of email to find</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public MsMessage SendSelfScheduleEmailsByDeployUnit(List<int> deployUnitIds, string emailTypeName, EmailOptions emailOptions)
            => SendSelfScheduleEmailsByDeployUnitAsync(deployUnitIds, emailTypeName, emailOptions).Result;

        /// <summary>
        /// Sends self schedule emails for instance IDs related to deployment units. New entries need to be appended to the Email_Queue table
        /// </summary>
        /// <param name="deployUnitIds">The list of deployment unit IDs that the nearby self schedule emails need to be sent for</param>
        /// <param name="emailTypeName">The type of email to find</param>
        /// <param name="emailOptions">Various options about how to send the email. If no options are specified, then by default,
        /// the logged in user's email will be utilized for the recipient's email
        /// Optional, due to the ability to send emails to pre-defined email addresses without specifying an email address</param>
        /// <returns>A MsMessage saying that the email was sent</returns>
        public async Task<MsMessage> SendSelfScheduleEmailsByDeployUnitAsync(List<int> deployUnitIds, string emailTypeName, EmailOptions emailOptions)
        {
            // This route is fixed to DeploymentUnits rather than derived from a module, which is
            // why this method takes no module argument. The type name is still a raw path segment.
            RestRequest restRequest = new($"DeploymentUnits/Send/Email/SelfSchedule/{emailTypeName}", Method.POST) { RequestFormat = DataFormat.Json };

            // Same rule as the template-id send. The deployment unit ids are added to the caller's
            // EmailOptions.Ids, so they build up across calls that share one options object. A
            // null emailOptions throws here.
            emailOptions.Ids.AddRange(deployUnitIds);
            restRequest.AddJsonBody(emailOptions);

            IRestResponse<MsMessage> restResponse = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return restResponse.Data;
        }
        #endregion

        /// <summary>
        /// The client is set once by the constructor and is never replaced afterwards. Every
        /// request in this class goes through it.
        /// </summary>
        private ApiClient ApiClient { get; }

        /// <summary>
        /// The client is stored as given, with no null check. A null client fails on the first
        /// request, not here.
        /// </summary>
        public Emails(ApiClient apiClient) => ApiClient = apiClient;
    }
}
