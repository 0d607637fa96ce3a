// Stand-in for the Plugin.DownloadManager package, written for this app (members the app uses only).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    /// <summary>The download file handed out by <see cref="DownloadManagerImplementation"/>.</summary>
    internal sealed class DownloadFile : IDownloadFile
    {
        private DownloadFileStatus status = DownloadFileStatus.INITIALIZED;
        private string destinationPathName;
        private int active; // 1 while a download of this file is pending or running

        public DownloadFile(string url, IDictionary<string, string> headers)
        {
            Url = url;
            Headers = headers != null
                ? new Dictionary<string, string>(headers)
                : new Dictionary<string, string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; }

        public IDictionary<string, string> Headers { get; }

        public DownloadFileStatus Status => status;

        public string DestinationPathName => destinationPathName;

        /// <summary>Marks the file as started; false if a download of it is already under way.</summary>
        internal bool TryBegin() => Interlocked.CompareExchange(ref active, 1, 0) == 0;

        internal void End() => Interlocked.Exchange(ref active, 0);

        internal void SetDestinationPathName(string path)
        {
            destinationPathName = path;
            Raise(nameof(DestinationPathName));
        }

        internal void SetStatus(DownloadFileStatus value)
        {
            status = value;
            Raise(nameof(Status));
        }

        // A handler that throws must not turn a finished download into a failed one, nor stop the
        // download task; the error is written to stderr instead.
        private void Raise(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            foreach (PropertyChangedEventHandler single in handler.GetInvocationList())
            {
                try
                {
                    single(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(
                        "Plugin.DownloadManager stand-in: a PropertyChanged(" + propertyName +
                        ") handler threw: " + e);
                }
            }
        }
    }
}
