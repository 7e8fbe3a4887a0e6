using Valdaza.Kernel.Core.FileManager;

namespace Valdaza.Kernel.Core.CoreInterface
{
    /// <summary>
    /// Listener of the file manager (the designer's project tree): told of each file change.
    /// </summary>
    public interface FileManagerCb
    {
        /// <summary>A file was added.</summary>
        void AddFile(FileEntry fileEntry);

        /// <summary>A file was modified.</summary>
        void ModFile(FileEntry fileEntry);

        /// <summary>A file was removed.</summary>
        void RemoveFile(FileEntry fileEntry);

        /// <summary>The tree must be refreshed; scriptChanged tells whether a script changed.</summary>
        void RefreshProjectTree(bool scriptChanged);
    }
}
