// Stand-in for the Plugin.DownloadManager package, written for this app (members the app uses only).
using System.Collections.Generic;
using System.ComponentModel;

namespace Plugin.DownloadManager.Abstractions
{
    /// <summary>States a download passes through; each change raises PropertyChanged("Status").</summary>
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        PAUSED,
        COMPLETED,
        CANCELED,
        FAILED
    }

    /// <summary>One download, created by <see cref="IDownloadManager.CreateDownloadFile"/>.</summary>
    public interface IDownloadFile : INotifyPropertyChanged
    {
        /// <summary>Current state of the download.</summary>
        DownloadFileStatus Status { get; }

        /// <summary>Full local path of the downloaded file; set before Status becomes COMPLETED.</summary>
        string DestinationPathName { get; }
    }

    /// <summary>Creates and starts downloads.</summary>
    public interface IDownloadManager
    {
        /// <summary>
        /// Creates a download of <paramref name="url"/>; the headers are sent with the HTTP request.
        /// Nothing is fetched until <see cref="Start"/>.
        /// </summary>
        IDownloadFile CreateDownloadFile(string url, IDictionary<string, string> headers);

        /// <summary>
        /// Starts the download in the background and returns at once. The second argument is
        /// accepted as the app passes it; there is no mobile network to tell apart here.
        /// </summary>
        void Start(IDownloadFile file, bool mobileNetworkAllowed = true);
    }
}
