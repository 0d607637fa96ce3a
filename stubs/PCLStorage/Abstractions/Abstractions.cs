// Stand-in for the PCLStorage package, written for this app (members the app uses only).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>What to do when a file or folder of that name already exists.</summary>
    public enum CreationCollisionOption
    {
        /// <summary>Delete the existing one and create it anew (a file is emptied).</summary>
        ReplaceExisting,
        /// <summary>Return the existing one.</summary>
        OpenIfExists
    }

    /// <summary>How <see cref="IFile.OpenAsync"/> opens a file.</summary>
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    /// <summary>Access to files and folders by path.</summary>
    public interface IFileSystem
    {
        /// <summary>The file at that path, or null if there is no such file.</summary>
        Task<IFile> GetFileFromPathAsync(string path);

        /// <summary>The folder at that path, or null if there is no such folder.</summary>
        Task<IFolder> GetFolderFromPathAsync(string path);
    }

    /// <summary>A file on disk.</summary>
    public interface IFile
    {
        /// <summary>File name with extension.</summary>
        string Name { get; }

        /// <summary>Full path.</summary>
        string Path { get; }

        /// <summary>Opens the existing file for reading, or for reading and writing.</summary>
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    /// <summary>A folder on disk.</summary>
    public interface IFolder
    {
        /// <summary>Folder name.</summary>
        string Name { get; }

        /// <summary>Full path.</summary>
        string Path { get; }

        /// <summary>
        /// Creates the file (desiredName may hold subfolders, which must exist) in this folder.
        /// </summary>
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        /// <summary>Creates the folder (desiredName may hold subfolders) in this folder.</summary>
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
    }
}
