using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Updater;
using Solrezo.Tools.ArchitectStarter.Views;
using System.IO;
using System.Net;
using System.Net.Http.Headers;

namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Shared HTTP helpers: conditional and progress-reporting file downloads plus a connectivity
/// probe, all through one static client.
/// </summary>
internal static class HttpUtils
{
    /// <summary>
    /// A single client is reused for every request so connections are pooled instead of a new
    /// handler being created per download.
    /// </summary>
    private static readonly HttpClient client;

    static HttpUtils()
    {
        client = new();
        // The default user agent is replaced so every request carries the launcher's own name, its
        // version and the platform's appcast directory.
        client.DefaultRequestHeaders.UserAgent.Clear();
        client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(BuildMetadata.Product,
            ArchitectStarterApplication.ApplicationVersion + "." + OSConstants.Current.AppCastDirectory));
    }

    /// <summary>
    /// Blocks on the async download; calling this from a thread with a synchronization context,
    /// such as the UI thread, can deadlock.
    /// </summary>
    internal static DownloadResult DownloadFile(string url, string destination, bool forceDownload = false)
        => DownloadFileAsync(url, destination, forceDownload).Result;

    internal static async Task<DownloadResult> DownloadFileAsync(string url, string destination, bool forceDownload = false)
    {
        FileInfo destinationInfo = new(destination);

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            // The If-Modified-Since header is sent only when a local copy exists; forceDownload
            // skips it, so the server always returns the full file.
            if (destinationInfo.Exists && !forceDownload)
                request.Headers.IfModifiedSince = destinationInfo.LastWriteTime;

            using var response = await client.SendAsync(request);
            // A 304 counts as success: the existing local file is kept untouched.
            if (response.StatusCode == HttpStatusCode.NotModified)
            {
                Logger.LogInformation("Not downloading, file is Not Modified");
                return new DownloadResult();
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                Logger.LogInformation("File downloaded successfully");
                // The whole body is buffered in memory before writing, so this path suits small
                // files only.
                File.WriteAllBytes(destination, await response.Content.ReadAsByteArrayAsync());
                return new DownloadResult();
            }

            // Any status other than 200 or 304, including redirects not followed by the handler,
            // is reported as a failure without touching the destination.
            return new DownloadResult($"Error while downloading file: '{response.StatusCode}'");
        }
        catch (HttpRequestException hre)
        {
            // Only transport errors are caught; file system errors from writing the destination
            // still propagate to the caller.
            return new DownloadResult("Error while downloading file", hre);
        }
    }

    /// <summary>
    /// Blocks on the async variant, with the same deadlock caveat as DownloadFile.
    /// </summary>
    internal static DownloadResult DownloadFileWithProgress(string url, string destination, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
        => DownloadFileWithProgressAsync(url, destination, progress, cancellationToken).Result;

    internal static async Task<DownloadResult> DownloadFileWithProgressAsync(string url, string destination, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
    {
        FileInfo destinationInfo = new(destination);
        DateTimeOffset? modified = null;
        bool downloaded = false;
        bool completed = false;

        try
        {
            // ResponseHeadersRead returns once headers arrive, so Last-Modified can be checked
            // before any body bytes are read.
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // An error status is a failed download, as in DownloadFileAsync; the destination is
            // left untouched.
            if (!response.IsSuccessStatusCode)
                return new DownloadResult($"Error while downloading file: '{response.StatusCode}'");
            var contentLength = response.Content.Headers.ContentLength;
            modified = response.Content.Headers.LastModified;

            // Unlike DownloadFile, the freshness check is done locally by comparing the server's
            // Last-Modified with the file's write time; a missing file has a write time in 1601,
            // so it always downloads.
            if (modified.HasValue && modified.Value.DateTime <= destinationInfo.LastWriteTime)
            {
                Logger.LogInformation("File not changed, not downloading it");
                return new DownloadResult();
            }

            // From now on, a download occurs
            // so we set the flag, so the lastwrite time will be set
            downloaded = true;

            // read stream in case of downloading file, not Stream.Null
            using (Stream download = await response.Content.ReadAsStreamAsync())
            {
                // If we don't want to report progress, just copy it and we're done
                using (FileStream destStream = new(destinationInfo.FullName, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Without a known Content-Length no percentage can be computed, so the body is
                    // copied without progress.
                    if (progress == null || !contentLength.HasValue)
                    {
                        await download.CopyToAsync(destStream);
                        completed = true;
                        return new DownloadResult();
                    }

                    // Create a relative progress, call underlying progress with absolute progress
                    var relativeProgress = new Progress<long>(totalBytes => progress.Report((int)(totalBytes * 1f / (long)contentLength * 100f)));

                    // Use extension method to report progress while downloading.
                    // NOTE: Telling the Stream.CopyToAsync to use a bufferSize of 81920 is very important, because otherwise the .CopyToAsync
                    //       method will look at the Capacity property of the passed progress stream and set the buffer size accordingly. In this
                    //       case it would result in a buffer so small that we would be getting progress update every byte. Also the default
                    //       buffer size of 4096 is used at the time being (.NET 4.5), which is a little small to my tastes. You may want to
                    //       adjust the size according to your needs. The best method would be to download a not so large file from the server
                    //       (just enough to get some statistics) and then choose an appropriate buffer size.
                    await download.CopyToAsync(destStream, bufferSize: 81920, relativeProgress, cancellationToken);
                    completed = true;
                    // Reported explicitly because integer truncation in the relative progress can
                    // stop short of 100, e.g. 99.9 percent becomes 99.
                    progress.Report(100);
                    return new DownloadResult();
                }
            }
        }
        catch (HttpRequestException hre)
        {
            // Cancellation exceptions are not caught and propagate to the caller, after the
            // finally block has run.
            return new DownloadResult("Error while downloading file", hre);
        }
        finally
        {
            // A download broken off part way leaves no partial file, which would look current;
            // if downloaded, set last write time
            if (downloaded && !completed)
                destinationInfo.Delete();
            else if (modified.HasValue && downloaded)
                destinationInfo.LastWriteTime = modified.Value.DateTime;
        }
    }

    /// <summary>
    /// Copy loop that reports the running total of bytes written after each chunk, not the chunk
    /// size.
    /// </summary>
    public static async Task CopyToAsync(this Stream source, Stream destination,
        int bufferSize, IProgress<long>? progress = null, CancellationToken cancellationToken = default)
    {
        if (source == null) throw new ArgumentNullException(nameof(source));
        if (!source.CanRead) throw new ArgumentException("Has to be readable", nameof(source));
        if (destination == null) throw new ArgumentNullException(nameof(destination));
        if (!destination.CanWrite) throw new ArgumentException("Has to be writable", nameof(destination));
        // A bufferSize of zero passes this check but makes every read return 0, so nothing is
        // copied.
        if (bufferSize < 0) throw new ArgumentOutOfRangeException(nameof(bufferSize));

        var buffer = new byte[bufferSize];
        long totalBytesRead = 0L;
        int bytesRead;
        while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
        {
            await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
            totalBytesRead += bytesRead;
            progress?.Report(totalBytesRead);
        }
    }

    /// <summary>
    /// Returns false on any exception, including the 10 second timeout; a reachable server
    /// answering with an error status still counts as connected.
    /// </summary>
    public static async Task<bool> CheckInternetConnectivity(string url)
    {
        try
        {
            // This source is never disposed; its timer stays alive until it fires.
            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(10));
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
