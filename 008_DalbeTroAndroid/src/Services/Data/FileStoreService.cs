/*
 * Stores text files and serialized objects under the app's private files folder, and every caller
 * path is resolved against that root by GetFullFilePath. Object saves and loads go through the
 * text methods, so they share the same locking and the same null-on-missing rule. One lock object
 * serializes writes, reads, deletes, moves and listings across threads. The async members run the
 * same synchronous work on the thread pool.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraVel.Common.PCL.Contracts.Services.FileStore;
using FenraVel.Common.PCL.Contracts.Services.Serializer;

namespace DalbeTro.Android.Services.Data
{
    /// <summary>
    /// The app's file store: paths are relative to the app's files folder, objects are kept
    /// through the serializer, and each async member runs its synchronous twin.
    /// </summary>
    public class FileStoreService : IFileStore
    {
        private readonly ISerializer _serializer;
        /// <summary>
        /// One lock per instance, so a save and a load of the same path through this service never
        /// overlap.
        /// </summary>
        private readonly object _lock = new object();

        public FileStoreService(ISerializer serializer)
        {
            _serializer = serializer;
        }

        private static string RootPath => global::Android.App.Application.Context.FilesDir.Path;

        public string GetFullFilePath(string relativePath)
        {
            // A null or empty path gives the root itself. For example, null gives the files
            // folder, and "cache/a.json" gives that folder plus cache/a.json.
            return string.IsNullOrEmpty(relativePath) ? RootPath : Path.Combine(RootPath, relativePath);
        }

        public void SaveFile(string filePath, string fileContents)
        {
            var fullPath = GetFullFilePath(filePath);
            lock (_lock)
            {
                // Creates any missing parent folders first, so saving "a/b/c.txt" works even when
                // a and b do not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                // Null contents write an empty file instead of failing.
                File.WriteAllText(fullPath, fileContents ?? string.Empty);
            }
        }

        public void SaveObject(string filePath, object item)
        {
            SaveFile(filePath, _serializer.Serialize(item));
        }

        public string LoadFile(string filePath)
        {
            var fullPath = GetFullFilePath(filePath);
            lock (_lock)
            {
                // A missing file gives null, not an exception; LoadObject depends on this.
                return File.Exists(fullPath) ? File.ReadAllText(fullPath) : null;
            }
        }

        public T LoadObject<T>(string filePath)
        {
            var contents = LoadFile(filePath);
            // When there is no file the result is default(T), which is null for reference types
            // and zero or false for value types, and the serializer is not called.
            return contents == null ? default(T) : _serializer.Deserialize<T>(contents);
        }

        public bool DirectoryExists(string dirName)
        {
            return Directory.Exists(GetFullFilePath(dirName));
        }

        public void CreateDirectory(string dirName)
        {
            Directory.CreateDirectory(GetFullFilePath(dirName));
        }

        public IEnumerable<string> GetFileNames(string dirName, string fileWildCard = null)
        {
            var fullPath = GetFullFilePath(dirName);
            if (!Directory.Exists(fullPath))
            {
                return Enumerable.Empty<string>();
            }

            // The wildcard can match anywhere in the name: "json" becomes "*json*", so both
            // "a.json" and "json_old.txt" match. With no wildcard, every file is listed.
            var pattern = string.IsNullOrEmpty(fileWildCard) ? "*" : "*" + fileWildCard + "*";
            lock (_lock)
            {
                // Returns bare file names, not paths, copied into a list while the lock is held.
                return Directory.GetFiles(fullPath, pattern).Select(Path.GetFileName).ToList();
            }
        }

        public void DeleteFile(string filePath)
        {
            var fullPath = GetFullFilePath(filePath);
            lock (_lock)
            {
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
            }
        }

        public void DeleteDirectory(string storeDirName)
        {
            var fullPath = GetFullFilePath(storeDirName);
            lock (_lock)
            {
                if (Directory.Exists(fullPath))
                {
                    // The delete is recursive, so the folder's files and subfolders are removed
                    // with it.
                    Directory.Delete(fullPath, true);
                }
            }
        }

        public void MoveDirectory(string sourceDir, string targetDir)
        {
            var target = GetFullFilePath(targetDir);
            lock (_lock)
            {
                // The target's parent folder is created so the move does not fail on a missing
                // folder; the target itself must not already exist, or Directory.Move throws.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                Directory.Move(GetFullFilePath(sourceDir), target);
            }
        }

        public void MoveFile(string sourceFilePath, string targetFilePath)
        {
            var target = GetFullFilePath(targetFilePath);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Move(GetFullFilePath(sourceFilePath), target);
            }
        }

        public string[] GetDirectoryNames(string searchPattern)
        {
            var root = RootPath;
            // Lists only the folders directly under the root and returns their names; a null
            // pattern lists all of them.
            return Directory.Exists(root)
                ? Directory.GetDirectories(root, searchPattern ?? "*").Select(Path.GetFileName).ToArray()
                : new string[0];
        }

        public bool FileExists(string fullFilePath, bool isAlreadyFullPath = false)
        {
            // When isAlreadyFullPath is true the path is not joined with the root, for callers
            // that already hold an absolute path.
            return File.Exists(isAlreadyFullPath ? fullFilePath : GetFullFilePath(fullFilePath));
        }

        public Task SaveFileAsync(string filePath, string fileContents) => Task.Run(() => SaveFile(filePath, fileContents));

        public Task SaveObjectAsync(string filePath, object item) => Task.Run(() => SaveObject(filePath, item));

        public Task<string> LoadFileAsync(string filePath) => Task.Run(() => LoadFile(filePath));

        public Task<T> LoadObjectAsync<T>(string filePath) => Task.Run(() => LoadObject<T>(filePath));

        /// <summary>
        /// Unlike the Task.Run members, this runs synchronously on the caller's thread and wraps
        /// the answer in a finished task.
        /// </summary>
        public Task<bool> DirectoryExistsAsync(string dirName) => Task.FromResult(DirectoryExists(dirName));

        public Task CreateDirectoryAsync(string dirName) => Task.Run(() => CreateDirectory(dirName));

        public Task<IEnumerable<string>> GetFileNamesAsync(string dirName, string fileWildCard = null) => Task.Run(() => GetFileNames(dirName, fileWildCard));

        public Task DeleteFileAsync(string filePath) => Task.Run(() => DeleteFile(filePath));

        public Task DeleteDirectoryAsync(string storeDirName) => Task.Run(() => DeleteDirectory(storeDirName));

        public Task MoveDirectoryAsync(string sourceDir, string targetDir) => Task.Run(() => MoveDirectory(sourceDir, targetDir));

        public Task MoveFileAsync(string sourceFilePath, string targetFilePath) => Task.Run(() => MoveFile(sourceFilePath, targetFilePath));

        public Task<string[]> GetDirectoryNamesAsync(string searchPattern) => Task.Run(() => GetDirectoryNames(searchPattern));

        public Task<bool> FileExistsAsync(string fullFilePath) => Task.FromResult(FileExists(fullFilePath));
    }
}
