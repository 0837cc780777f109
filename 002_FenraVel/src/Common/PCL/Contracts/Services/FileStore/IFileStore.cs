/*
 * File and directory storage addressed by path, with each operation as a synchronous method and,
 * for all but GetFullFilePath, an async twin returning Task. Text goes through SaveFile and
 * LoadFile, while objects go through SaveObject and the generic LoadObject<T>, whose type the
 * caller supplies. Callers can check existence first with DirectoryExists or FileExists and create
 * folders with CreateDirectory before saving.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenraVel.Common.PCL.Contracts.Services.FileStore
{
    public interface IFileStore
    {
        // Sync Methods.
        void SaveFile(string filePath, string fileContents);

        void SaveObject(string filePath, object item);

        string LoadFile(string filePath);

        T LoadObject<T>(string filePath);

        bool DirectoryExists(string dirName);

        void CreateDirectory(string dirName);

        /// <summary>
        /// fileWildCard defaults to null here and in GetFileNamesAsync, so the filter may be left
        /// out.
        /// </summary>
        IEnumerable<string> GetFileNames(string dirName, string fileWildCard=null);

        void DeleteFile(string filePath);

        void DeleteDirectory(string storeDirName);

        void MoveDirectory(string sourceDir, string targetDir);

        void MoveFile(string sourceFilePath, string targetFilePath);

        string[] GetDirectoryNames(string searchPattern);

        /// <summary>
        /// isAlreadyFullPath defaults to false; FileExistsAsync takes no such flag, so the async
        /// check cannot mark a path as already full.
        /// </summary>
        bool FileExists(string fullFilePath, bool isAlreadyFullPath = false);

        /// <summary>
        /// Turns a relative path into a full one; it has no async counterpart.
        /// </summary>
        string GetFullFilePath(string relativePath);

        // Async Methods.
        Task SaveFileAsync(string filePath, string fileContents);

        Task SaveObjectAsync(string filePath, object item);

        Task<string> LoadFileAsync(string filePath);

        Task<T> LoadObjectAsync<T>(string filePath);

        Task<bool> DirectoryExistsAsync(string dirName);

        Task CreateDirectoryAsync(string dirName);

        Task<IEnumerable<string>> GetFileNamesAsync(string dirName, string fileWildCard = null);

        Task DeleteFileAsync(string filePath);

        Task DeleteDirectoryAsync(string storeDirName);

        Task MoveDirectoryAsync(string sourceDir, string targetDir);

        Task MoveFileAsync(string sourceFilePath, string targetFilePath);

        Task<string[]> GetDirectoryNamesAsync(string searchPattern);

        Task<bool> FileExistsAsync(string fullFilePath);
    }
}
