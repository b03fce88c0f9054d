/*
 * Posts a file as multipart form data under the field name "file", reporting upload progress as a
 * percentage through an optional callback.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Extensions;

public static class HttpClientExtensions
{
    public static async Task UploadFile(this HttpClient client, string path, Uri url, Action<double> progressHandler = null)
    {
        long totalBytes;

        using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            totalBytes = fileStream.Length;

            // Create a chunked stream
            var chunkedStream = new ChunkedStream(fileStream, transferredBytes =>
            {
                // Percentage is transferred / total * 100; for example, 4096 of 16384 bytes gives
                // 25. For an empty file this double division gives NaN rather than throwing.
                var progress = (double)transferredBytes / totalBytes * 100;
                progressHandler?.Invoke(progress);
            });

            var fileContent = new StreamContent(chunkedStream, bufferSize: 8192);

            // Set the content type and length
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            fileContent.Headers.ContentLength = fileStream.Length;

            var formData = new MultipartFormDataContent();
            formData.Add(fileContent, "file", Path.GetFileName(path));

            // EnsureSuccessStatusCode throws HttpRequestException on a non-success status. The
            // file stream stays open until the response has been handled.
            using (var response = await client.PostAsync(url, formData))
            {
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
