/*
 * Posts JSON to the app's API and builds multipart upload bodies. PostAsync serializes an object,
 * posts it to the path mapped for the given access point and converts failures into status codes
 * rather than exceptions. Failing WebExceptions give 503 and timeouts or cancellations give 404.
 * Any other error is reported under the current or last username before also returning 404.
 * BuildMultipartFileRequestContent combines optional JSON data with the file at a model's local
 * path, wraps the file in a progress-reporting stream and sets its content type from the
 * extension.
 */
using LannoTix;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.WebServices;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Newtonsoft.Json;
using Plugin.Messaging.Abstractions;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class WebApiHelper
{
    public static async Task<HttpResponseMessage> PostAsync(object e, ApiAccessPoint apiAccessPoint)
    {
        string json = JsonConvert.SerializeObject(e);
        Exception lastException = null;
        try
        {
            // A new client is created and disposed for every call, using LogHelper.TimeOut as its
            // timeout.
            using (HttpClient client = HttpClient(LogHelper.TimeOut))
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage httpResponse =
                    await client.PostAsync(AccessPoint.ApiName[apiAccessPoint], httpContent);

                string responseContent = await httpResponse.Content.ReadAsStringAsync();

                // The response is returned whatever its status code, so callers must check success
                // themselves.
                return httpResponse;
            }
        }
        catch (WebException ex)
        {
            // A WebException whose status is Success is rethrown; every other status becomes 503.
            if (ex.Status != WebExceptionStatus.Success)
            {
                return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
            }
            throw;
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports a timeout as TaskCanceledException, which maps to 404 here.
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }
        catch (Exception ex)
        {
            lastException = ex;
        }

        try
        {
            // UserSettings.Current is null when no user was initialized, so the last stored
            // username is used instead.
            string username = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername;
            await LogHelper.ReportErrorOrSave(lastException, "Login", username);

            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }
        catch (Exception)
        {
            // If reporting the error fails too, the caller still gets 404 and never an exception.
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }
    }

    private static HttpClient HttpClient(TimeSpan timeOut)
    {
        // BaseAddress makes the ApiName paths relative to AppConfig.BaseUrl.
        return new HttpClient
        {
            BaseAddress = new Uri(AppConfig.BaseUrl),
            Timeout = timeOut
        };
    }

    public static async Task<MultipartFormDataContent> BuildMultipartFileRequestContent(object data,
        IProgessable model)
    {
        // When data is present, its JSON becomes an unnamed first part; with null data only the
        // file part is sent.
        MultipartFormDataContent content = data != null
            ? new MultipartFormDataContent
            {
                {
                    new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")
                }
            }
            : new MultipartFormDataContent();

        // The opened stream is handed to ProgressableStreamContent and not closed here, so upload
        // progress is reported to the model as the content is sent.
        Stream stream = await MobileUnity.Resolve<IFileService>().OpenAsync(FileAccess.Read, model.LocalPath, CancellationToken.None);
        string fileName = Path.GetFileName(model.LocalPath);
        ProgressableStreamContent fileContent = new ProgressableStreamContent(stream, model);
        // For a path such as /docs/scan.pdf, the substring from the last dot gives ".pdf", dot
        // included; with no dot, no content type is set.
        int index = model.LocalPath.LastIndexOf('.');
        if (index != -1)
        {
            string extension = model.LocalPath.Substring(index, model.LocalPath.Length - index);
            // Extensions that MimeAssistant does not know get "unknown/unknown".
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(MimeAssistant.GetMimeType(extension, "unknown/unknown"));
        }

        // The file part is named "files" and carries the file name from the local path.
        content.Add(fileContent, "files", fileName);

        return content;
    }
}
