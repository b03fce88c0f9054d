/*
 * Wraps the server's attachment endpoints for one module: listing, reading info, editing comment
 * and internal name, downloading, uploading, replacing and removing files. Each async method
 * builds a RestSharp request under the module's route prefix and sends it through the shared
 * ApiClient. Each has a synchronous twin that blocks on it. The single-file upload overloads all
 * feed into the two list-based AddAsync methods, one taking a type id and one a type name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Common;
using RestSharp;

namespace RalreLia.Api.Modules.Shared;

/// <summary>
/// Attachment specific API Methods Abstraction. Simply construct Attachments(module, apiClient) with the module type and apiClient
/// </summary>
public class Attachments
{
    /// <summary>
    /// Both properties are set only in the constructor and read by every request, so one instance
    /// always targets a single module route through a single client.
    /// </summary>
    private ApiClient ApiClient { get; }
    private ModuleType ModuleType { get; }



    public Attachments(ModuleType module, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = module;
    }

  
    /// <summary>
    /// Blocks the calling thread on the async version through Result, so a failure surfaces wrapped
    /// in an AggregateException; the other synchronous methods here follow the same pattern.
    /// </summary>
    public List<AttachmentListItem> GetAttachments(int instanceId)
    {
        return GetAttachmentsAsync(instanceId).Result;
    }
    
    public async Task<List<AttachmentListItem>> GetAttachmentsAsync(int instanceId)
    {
        // The route prefix comes from ModuleTypeHelper for the stored module type; for a prefix P
        // and instanceId 42 the path is P/Attachments/42.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/{instanceId}");

        var response = await ApiClient.ExecuteTaskAsync<List<AttachmentListItem>>(request, MethodBase.GetCurrentMethod());

        // Data holds whatever RestSharp deserialized from the body; the status code is not checked
        // here.
        return response.Data;
    }


    
    public AttachmentListItem GetAttachment(int attachmentId)
    {
        return GetAttachmentAsync(attachmentId).Result;
    }
    
    public async Task<AttachmentListItem> GetAttachmentAsync(int attachmentId)
    {
        // Info is a fixed segment, so this reads one attachment's metadata by its own id rather
        // than listing by instance.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Info/{attachmentId}");

        var response = await ApiClient.ExecuteTaskAsync<AttachmentListItem>(request, MethodBase.GetCurrentMethod());

        return response.Data;
    }


    
    public bool UpdateAttachmentComment(UpdateSingleProperty update)
    {
        return UpdateAttachmentCommentAsync(update).Result;
    }

    public async Task<bool> UpdateAttachmentCommentAsync(UpdateSingleProperty update)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Update/Comment", Method.POST);
        request.AddJsonBody(update);
        
        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        // IsSuccessful accepts any 2xx status on a completed request, unlike the Add, Replace and
        // Remove methods, which accept only 200.
        return response.IsSuccessful;
    }

    
    public bool UpdateAttachmentInternalName(UpdateSingleProperty update)
    {
        return UpdateAttachmentInternalNameAsync(update).Result;
    }

    public async Task<bool> UpdateAttachmentInternalNameAsync(UpdateSingleProperty update)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Update/InternalName", Method.POST);
        request.AddJsonBody(update);

        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        return response.IsSuccessful;
    }

    
    public byte[] DownloadAttachment(int attachmentId)
    {
        return DownloadAttachmentAsync(attachmentId).Result;
    }

    public async Task<byte[]> DownloadAttachmentAsync(int attachmentId)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Download/{attachmentId}");

        var response = await ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod());

        // Returns the response body bytes as received, with no status check before handing them
        // back.
        return response.RawBytes;
    }


    /// <summary>
    /// When no type is given, typeId defaults to 0 and is sent as the header value 0; the single
    /// path is wrapped in a one-item list.
    /// </summary>
    public bool AddSingleFileWithTypeId(string filePath, int instanceId, int typeId = 0)
    {
        return AddAsync(new List<string> { filePath }, instanceId, typeId).Result;
    }
    
    public bool AddSingleFileWithTypeName(string filePath, int instanceId, string typeName)
    {
        return AddAsync(new List<string> { filePath }, instanceId, typeName).Result;
    }




    public bool Add(List<string> filePaths, int instanceId, int typeId = 0)
    {
        return AddAsync(filePaths, instanceId, typeId).Result;
    }


    public async Task<bool> AddAsync(string filePath, int instanceId, string typeName = "")
    {
        return await AddAsync(new List<string> { filePath }, instanceId, typeName);
    }

    public async Task<bool> AddAsync(string filePath, int instanceId, int typeId = 0)
    {
        return await AddAsync(new List<string> { filePath }, instanceId, typeId);
    }
    
    public async Task<bool> AddAsync(List<string> filePaths, int instanceId, string typeName = "")
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Add", Method.POST);

        foreach (var filePath in filePaths)
        {
            // RestSharp's AddFile takes the form field name and then the disk path, so passing the
            // path twice makes each part's field name the full path.
            request.AddFile(filePath, filePath);
        }

        // The type name and instance id travel as HTTP headers rather than form fields, alongside
        // the multipart file parts.
        request.AddHeader("typeName", typeName);
        request.AddHeader("instanceId", instanceId.ToString());
        request.AlwaysMultipartFormData = true;

        var response = await ApiClient.ExecuteTaskAsync<bool>(request, MethodBase.GetCurrentMethod());

        // Only status 200 counts as success, so a 201 or 204 would return false; the deserialized
        // bool body is not read.
        return response.StatusCode == HttpStatusCode.OK;
    }


    
    public async Task<bool> AddAsync(List<string> filePaths, int instanceId, int typeId = 0)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Add", Method.POST);

        foreach (var filePath in filePaths)
        {
            request.AddFile(filePath, filePath);
        }

        // Same as the string overload except that the type goes in a typeId header as its decimal
        // text.
        request.AddHeader("typeId", typeId.ToString());
        request.AddHeader("instanceId", instanceId.ToString());
        request.AlwaysMultipartFormData = true;

        var response = await ApiClient.ExecuteTaskAsync<bool>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }
    
    
    
    public bool Replace(int attachmentId, string filePath)
    {
        return ReplaceAsync(attachmentId, filePath).Result;
    }
    
    
    public async Task<bool> ReplaceAsync(int attachmentId, string filePath)
    {
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Replace", Method.POST);

        request.AddFile(filePath, filePath);
        // Replace sends a single file and names its target only through the attachmentId header;
        // no instance id is sent.
        request.AddHeader("attachmentId", attachmentId.ToString());
        request.AlwaysMultipartFormData = true;

        var response = await ApiClient.ExecuteTaskAsync<bool>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }

    
    
    public bool Remove(int instanceId, int attachmentId)
    {
        return RemoveAsync(instanceId, attachmentId).Result;
    }

    public async Task<bool> RemoveAsync(int instanceId, int attachmentId)
    {
        // Both ids go in the path, instance first and then attachment, e.g.
        // P/Attachments/Remove/42/7 for instance 42 and attachment 7.
        var request = new RestRequest($"{ModuleTypeHelper.GetModuleRouteName(ModuleType)}/Attachments/Remove/{instanceId}/{attachmentId}", Method.DELETE);

        var response = await ApiClient.ExecuteTaskAsync<string>(request, MethodBase.GetCurrentMethod());

        return response.StatusCode == HttpStatusCode.OK;
    }

}
