// Stand-in for the Plugin.DownloadManager package, written for this app (members the app uses only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    /// <summary>
    /// Downloads over HTTP with HttpClient into <see cref="CrossDownloadManager.DownloadFolder"/>.
    /// Status goes PENDING, RUNNING (once the server answers with success), then COMPLETED or
    /// FAILED. PropertyChanged is raised on the download task, not on the caller's thread; the
    /// app's handlers post their UI work with Device.BeginInvokeOnMainThread themselves.
    /// </summary>
    internal sealed class DownloadManagerImplementation : IDownloadManager
    {
        private static readonly HttpClient Http = new HttpClient();

        public IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers)
        {
            // The URL is checked when the download runs, so a bad one ends as FAILED rather than
            // throwing here (two of the three callers do not catch).
            return new DownloadFile(url, headers);
        }

        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            if (!(file is DownloadFile download))
                throw new ArgumentException("The file was not created by this download manager.", nameof(file));

            // A second Start while the same file is still pending or running is ignored.
            if (!download.TryBegin()) return;

            Task.Run(() => RunAsync(download));
        }

        private static async Task RunAsync(DownloadFile file)
        {
            string partPath = null;
            bool ok = false;
            try
            {
                file.SetStatus(DownloadFileStatus.PENDING);

                if (!Uri.TryCreate(file.Url, UriKind.Absolute, out var uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    throw new ArgumentException("Not an absolute http(s) URL: " + file.Url);

                string folder = CrossDownloadManager.DownloadFolder;
                Directory.CreateDirectory(folder);
                string destination = Path.Combine(folder, FileNameFor(uri, file.Headers));
                partPath = destination + "." + Guid.NewGuid().ToString("N") + ".part";

                using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    foreach (var header in file.Headers)
                        request.Headers.TryAddWithoutValidation(header.Key, HeaderValue(header.Value));

                    using (var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)
                               .ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        file.SetStatus(DownloadFileStatus.RUNNING);

                        using (var body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        using (var output = new FileStream(partPath, FileMode.Create, FileAccess.Write,
                                   FileShare.None, 81920, useAsync: true))
                        {
                            await body.CopyToAsync(output, 81920).ConfigureAwait(false);
                        }
                    }
                }

                // A new download of the same name replaces the earlier file.
                if (File.Exists(destination)) File.Delete(destination);
                File.Move(partPath, destination);
                partPath = null;

                file.SetDestinationPathName(destination);
                ok = true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Plugin.DownloadManager stand-in: download of " + file.Url +
                                        " failed: " + e.Message);
                if (partPath != null)
                {
                    try { File.Delete(partPath); } catch (Exception) { }
                }
            }
            finally
            {
                file.End();
            }

            file.SetStatus(ok ? DownloadFileStatus.COMPLETED : DownloadFileStatus.FAILED);
        }

        /// <summary>
        /// As the package does, the local name is the URL's last segment. Where that segment has no
        /// extension (a script's address), the "filename" and "format" entries the app passes with
        /// the headers (e.g. "Manual" and ".zip") give the name; without a "filename" entry the
        /// segment is used, with the format appended.
        /// </summary>
        private static string FileNameFor(Uri uri, IDictionary<string, string> headers)
        {
            headers.TryGetValue("filename", out var name);
            headers.TryGetValue("format", out var format);
            name = name?.Trim();
            format = format?.Trim();

            string path = uri.AbsolutePath;
            string segment = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
            bool fromUrl = string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(Path.GetExtension(segment));
            if (fromUrl) name = segment;

            if (!string.IsNullOrEmpty(format))
            {
                if (!format.StartsWith(".")) format = "." + format;
                bool needsFormat = fromUrl
                    ? string.IsNullOrEmpty(Path.GetExtension(name))
                    : !name.EndsWith(format, StringComparison.OrdinalIgnoreCase);
                if (needsFormat) name += format;
            }

            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            name = name.Replace('/', '_').Replace('\\', '_');
            if (name.Trim('.', ' ').Length == 0) name = "download" + (format ?? "");
            return name;
        }

        // HTTP header values must be printable ASCII; other values (e.g. accented file names) are
        // sent percent-encoded instead of making the request fail.
        private static string HeaderValue(string value)
        {
            if (value == null) return "";
            foreach (char c in value)
                if (c < 0x20 || c > 0x7E) return Uri.EscapeDataString(value);
            return value;
        }
    }
}
