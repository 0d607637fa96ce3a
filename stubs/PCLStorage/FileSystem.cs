// Stand-in for the PCLStorage package, written for this app (members the app uses only).
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>Entry point the app uses: <c>FileSystem.Current</c>.</summary>
    public static class FileSystem
    {
        private static readonly IFileSystem current = new LocalFileSystem();

        /// <summary>The file system of the device (System.IO).</summary>
        public static IFileSystem Current => current;

        /// <summary>Runs a synchronous System.IO operation as a finished (or faulted) task.</summary>
        internal static Task<T> Run<T>(Func<T> operation)
        {
            try
            {
                // The operation runs synchronously on the calling thread, and the task is already
                // finished when it is returned; the library's implementation first moves its work
                // off the calling thread. Errors still reach the caller only when the task is
                // awaited, as a faulted task.
                return Task.FromResult(operation());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        /// <summary>Full path without trailing separators (a root keeps its own).</summary>
        internal static string Normalize(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            string full = System.IO.Path.GetFullPath(path);
            string root = System.IO.Path.GetPathRoot(full);
            string trimmed = full.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            return trimmed.Length < root.Length ? root : trimmed;
        }
    }

    internal sealed class LocalFileSystem : IFileSystem
    {
        public Task<IFile> GetFileFromPathAsync(string path) => FileSystem.Run<IFile>(() =>
        {
            string full = FileSystem.Normalize(path);
            return File.Exists(full) ? new LocalFile(full) : null;
        });

        public Task<IFolder> GetFolderFromPathAsync(string path) => FileSystem.Run<IFolder>(() =>
        {
            string full = FileSystem.Normalize(path);
            return Directory.Exists(full) ? new LocalFolder(full) : null;
        });
    }

    internal sealed class LocalFile : IFile
    {
        public LocalFile(string fullPath)
        {
            Path = fullPath;
            Name = System.IO.Path.GetFileName(fullPath);
        }

        public string Name { get; }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => FileSystem.Run<Stream>(() =>
            fileAccess == FileAccess.ReadAndWrite
                ? new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read)
                : new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read));
    }

    internal sealed class LocalFolder : IFolder
    {
        public LocalFolder(string fullPath)
        {
            Path = fullPath;
            Name = System.IO.Path.GetFileName(fullPath);
        }

        public string Name { get; }

        public string Path { get; }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option) => FileSystem.Run<IFile>(() =>
        {
            string full = FileSystem.Normalize(System.IO.Path.Combine(Path, Checked(desiredName)));
            if (Directory.Exists(full))
                throw new IOException("A folder of that name already exists: " + full);
            if (option == CreationCollisionOption.OpenIfExists && File.Exists(full))
                return new LocalFile(full);
            // ReplaceExisting, or a new file: create it empty.
            using (new FileStream(full, FileMode.Create, System.IO.FileAccess.Write)) { }
            return new LocalFile(full);
        });

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option) => FileSystem.Run<IFolder>(() =>
        {
            string full = FileSystem.Normalize(System.IO.Path.Combine(Path, Checked(desiredName)));
            if (File.Exists(full))
                throw new IOException("A file of that name already exists: " + full);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(full))
                Directory.Delete(full, recursive: true);
            Directory.CreateDirectory(full);
            return new LocalFolder(full);
        });

        private static string Checked(string desiredName)
        {
            if (string.IsNullOrWhiteSpace(desiredName))
                throw new ArgumentException("A name is required.", nameof(desiredName));
            return desiredName;
        }
    }
}
