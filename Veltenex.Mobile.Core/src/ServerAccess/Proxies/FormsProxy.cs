/*
 * Talks to the server's forms endpoints for templates, forms, images, notifications, email and
 * prefill data. JSON reads go through the base class's GetResponse and return only the Data of the
 * Response wrapper, while PDFs and images come back as raw bytes from
 * RestClient.RequestBinaryAsync. Creates, updates, deletes, bookmarks, notifications and email are
 * passed to the base class's QueuePostRequest, QueuePutRequest and QueueDeleteRequest rather than
 * sent inline. Image uploads go to PersistentClient as a QueuableHttpMessage carrying the file
 * bytes.
 */
using Mobile.Core;
using Mobile.Core.DL;
using Mobile.Core.Forms.Common;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities.Forms;
using Veltenex.Mobile.Core.Managers.Form.Entities;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies;

public class FormsProxy : SMBaseProxy
{
    private const string TemplateListEndpoint = "forms/template";
    private const string AddFavoriteTemplateEndpoint = "forms/Template/bookmarks";
    /// <summary>
    /// Composite format where {0} is the template id and {1} the employee id, so template 7 and
    /// employee E1 give forms/Template/bookmarks/7/E1.
    /// </summary>
    private const string RemoveFavoriteTemplateEndpoint = "forms/Template/bookmarks/{0}/{1}";


    private const string FormsManagerTemplatePdfEndpoint = "forms/template/pdf/";

    private const string FormsManagerPrefillEndpoint = "forms/prefill";

    /// <summary>
    /// Delete and update share the forms/form/ path and are told apart only by HTTP verb, while
    /// adding a form uses a separate mobile path.
    /// </summary>
    private const string FormsManagerDeleteFormEndpoint = "forms/form/";
    private const string FormsManagerAddFormEndpoint = "mobile/forms/form";
    private const string FormsManagerUpdateFormEndpoint = "forms/form/";


    private const string FormsManagerDownloadFileEndpoint = "forms/file/";
    private const string FormsManagerEmailFormEndpoint = "forms/email";
    private const string FormsManagerSendNotificationEndpoint = "forms/notification";
    private const string FormsManagerSaveImageEndpoint = "forms/image";
    private const string FormsManagerTemplateDetailEndpoint = "forms/template/";
    private const string FormsManagerFormEndpoint = "Forms/Form/";
    private const string FormsManagerFormPdfEndpoint = "forms/form/complete/";

    /// <summary>
    /// Assigns the injected dependencies to members inherited from SMBaseProxy, which the request
    /// code in this class reads as RestClient and PersistentClient.
    /// </summary>
    public FormsProxy(ILogger logger, IConfiguration configuration, IRestClient restClient, PersistentClient persistentClient)
    {
        Logger = logger;
        Configuration = configuration;
        RestClient = restClient;
        PersistentClient = persistentClient;
    }

    public async Task<FormManagerFormDataDto?> GetFormAsync(int formId)
    {
        // Appends the id to Forms/Form/, so id 15 requests Forms/Form/15, and hands back just the
        // wrapper's Data, which may be null.
        var response = await GetResponse<Entities.Response.Response<FormManagerFormDataDto?>>(FormsManagerFormEndpoint + formId.ToString());
        return response.Data;
    }

    public async Task<FormManagerTemplateDetailDTO?> GetTemplateDetailAsync(int templateId)
    {
        var response = await GetResponse<Entities.Response.Response<FormManagerTemplateDetailDTO?>>(FormsManagerTemplateDetailEndpoint + templateId.ToString());
        return response.Data;
    }

    public async Task<FormManagerTemplateDTO[]?> GetTemplatesAsync()
    {
        var response = await GetResponse<Entities.Response.Response<FormManagerTemplateDTO[]?>>(TemplateListEndpoint);
        return response.Data;
    }


    /// <summary>
    /// Builds the full URI itself and returns the body bytes without deserializing; the request
    /// message is disposed when the method returns.
    /// </summary>
    public async Task<byte[]> GetFormTemplatePdfFile(int templateId)
    {
        var uri = BuildRequestUri(FormsManagerTemplatePdfEndpoint + templateId);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
        var response = await RestClient.RequestBinaryAsync(httpRequest);
        return response.Content;
    }

    public async Task<byte[]> GetCompletedForm(string formId)
    {
        var uri = BuildRequestUri(FormsManagerFormPdfEndpoint + formId);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
        var response = await RestClient.RequestBinaryAsync(httpRequest);
        return response.Content;
    }

    /// <summary>
    /// New forms are POSTed to mobile/forms/form and existing ones PUT to forms/form/ plus GetId();
    /// the early return keeps a new form from also being sent as an update.
    /// </summary>
    public async Task UpsertForm(FormManagerFormData formManagerFormData, bool isNewForm)
    {
        if (isNewForm)
        {
            await QueuePostRequest(FormsManagerAddFormEndpoint, formManagerFormData);
            return;
        }

        await QueuePutRequest(FormsManagerUpdateFormEndpoint + formManagerFormData.GetId(), formManagerFormData);
    }

    /// <summary>
    /// Adding a bookmark sends the template and employee ids in a JSON body, while removing one
    /// carries both in the URL path.
    /// </summary>
    public async Task UpsertBookmarkedTemplates(int bookmarkedId, bool isBookmarked, string currentUserEmpId)
    {
        if (isBookmarked)
        {
            await QueuePostRequest(AddFavoriteTemplateEndpoint,
                new { TemplateId = bookmarkedId, UserEmployeeId = currentUserEmpId });
        }
        else
        {
            await QueueDeleteRequest(string.Format(RemoveFavoriteTemplateEndpoint, bookmarkedId, currentUserEmpId));
        }
    }

    /// <summary>
    /// The mobile Guid takes priority over the numeric id: a null mobileId with id 42 deletes
    /// forms/form/42, while any mobileId value wins even when id is also set.
    /// </summary>
    public async Task DeleteForm(Guid? mobileId, int id)
    {
        var entityId = mobileId.HasValue ? mobileId.Value.ToString() : id.ToString();
        await QueueDeleteRequest(FormsManagerDeleteFormEndpoint + entityId);
    }

    /// <summary>
    /// The bytes are the message payload under PartialFileName, and the form's MobileGuid travels
    /// in a header. The queueing task is returned without being awaited here.
    /// </summary>
    public Task UploadImages(byte[] file, FormImageUpload formImageUpload)
    {
        var headerList = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("MobileGuid", formImageUpload.MobileGuid)
        };

        return PersistentClient.QueueRequestAsync(
            new QueuableHttpMessage(BuildRequestUri(FormsManagerSaveImageEndpoint), HttpMethod.Post, null, null, headerList, file, formImageUpload.PartialFileName));
    }

    public async Task<byte[]> DownloadImage(string fileId)
    {
        var uri = BuildRequestUri(FormsManagerDownloadFileEndpoint + fileId);
        using var httpRequest = new HttpRequestMessage(HttpMethod.Get, uri);
        var response = await RestClient.RequestBinaryAsync(httpRequest);
        return response.Content;
    }

    public async Task SendFormNotification(FormNotificationInputModel formNotification)
    {
        await QueuePostRequest(FormsManagerSendNotificationEndpoint, formNotification);
    }

    public async Task SendEmail(EmailFormManagerForm emailForm)
    {
        await QueuePostRequest(FormsManagerEmailFormEndpoint, emailForm);
    }

    /// <summary>
    /// Returns the whole RestResponse rather than just its data. branchId is converted without a
    /// null check, so a missing branch still yields a string, whereas a missing department or
    /// client becomes null.
    /// </summary>
    public async Task<RestResponse<List<PrefillKeyValue>>?> GetPrefillDataAsync(Guid orderId, Guid? clientId, Guid? departmentId, Guid? branchId)
    {

        var formPrefillDataRequest = new FormPrefillDataRequest
        {
            ExternalEntityId1 = branchId.ToString(),
            ExternalEntityId2 = departmentId?.ToString(),
            ExternalEntityId3 = clientId?.ToString(),
            ExternalEntityId4 = orderId.ToString()
        };

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, BuildRequestUri(FormsManagerPrefillEndpoint));
        httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(formPrefillDataRequest));
        return await RestClient.RequestAsync<List<PrefillKeyValue>>(httpRequest);
    }

    /// <summary>
    /// Each ExternalEntityTypeN default names the kind of id held in ExternalEntityIdN (1 branch, 2
    /// department, 3 client, 4 order); GetPrefillDataAsync sets only the ids.
    /// </summary>
    private class FormPrefillDataRequest
    {
        public string? ExternalEntityType1 { get; set; } = "branch";
        public string? ExternalEntityId1 { get; set; }
        public string? ExternalEntityType2 { get; set; } = "department";
        public string? ExternalEntityId2 { get; set; }
        public string? ExternalEntityType3 { get; set; } = "client";
        public string? ExternalEntityId3 { get; set; }
        public string? ExternalEntityType4 { get; set; } = "order";
        public string? ExternalEntityId4 { get; set; }
    }
}
