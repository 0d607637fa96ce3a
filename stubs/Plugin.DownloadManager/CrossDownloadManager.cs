// Stand-in for the Plugin.DownloadManager package, written for this app (members the app uses only).
using System;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    /// <summary>Entry point the app uses: <c>CrossDownloadManager.Current</c>.</summary>
    public static class CrossDownloadManager
    {
        private static readonly Lazy<IDownloadManager> current =
            new Lazy<IDownloadManager>(() => new DownloadManagerImplementation());

        private static string downloadFolder;

        /// <summary>The one download manager of the app.</summary>
        public static IDownloadManager Current => current.Value;

        /// <summary>
        /// Folder that downloaded files are written to. The host sets it to the app's data folder;
        /// when unset (or set to null or empty) it is the LocalApplicationData folder.
        /// </summary>
        public static string DownloadFolder
        {
            get => string.IsNullOrEmpty(downloadFolder)
                ? Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                : downloadFolder;
            set => downloadFolder = value;
        }
    }
}
