/*
 * Maps every relative path onto the app's files folder through GetFilePath, then uses plain file
 * APIs on the result. CypherString and DecypherString use AES-CBC with a 32-byte key from the .key
 * file, created on first use; cyphered text is Base64 of the 16-byte IV followed by the cypher
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Uri = Android.Net.Uri;

namespace Mobile.Forms.Android.Service
{
    /// <summary>
    /// Files of the app's private storage (Context.FilesDir). Cyphering uses AES with a key made once per
    /// install and kept in that storage, as a keystore key would be.
    /// </summary>
    public class FileService : IFileService
    {
        private readonly Context _context;
        private readonly Func<Activity> _currentActivity;
        private readonly string _root;

        public FileService(Context context, Func<Activity> currentActivity)
        {
            _context = context;
            _currentActivity = currentActivity;
            _root = context.FilesDir.AbsolutePath;
        }

        /// <summary>
        /// Path.Combine returns an absolute second path unchanged, so full paths such as those
        /// GetFiles returns pass through as they are.
        /// </summary>
        public string GetFilePath(string fileName) => Path.Combine(_root, fileName);

        /// <summary>The folder is created when missing.</summary>
        public string GetFilePath(string folder, string fileName) => Path.Combine(Directory.CreateDirectory(GetFilePath(folder)).FullName, fileName);

        public bool FileExists(string path) => File.Exists(GetFilePath(path));

        public void Delete(string path) => File.Delete(GetFilePath(path));

        public IEnumerable<string> GetFiles(string folder)
        {
            var path = GetFilePath(folder);
            // A missing folder gives an empty sequence; otherwise the names are full paths.
            return Directory.Exists(path) ? Directory.GetFiles(path) : Enumerable.Empty<string>();
        }

        public long GetFileSize(string path) => new FileInfo(GetFilePath(path)).Length;

        public void Move(string source, string destination) => File.Move(GetFilePath(source), GetFilePath(destination), true);

        /// <summary>
        /// Read requires the file to exist; other modes open or create it without truncating,
        /// starting at offset 0. The task is already complete.
        /// </summary>
        public Task<Stream> OpenAsync(FileAccess access, string path, CancellationToken token) =>
            Task.FromResult<Stream>(new FileStream(GetFilePath(path), access == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate, access));

        /// <summary>Opens the file in the app the user has for its type, through the app's file provider.</summary>
        public void PreviewFile(string fileName, string path)
        {
            // The uri path is the file's path relative to the files folder, e.g. docs/a.pdf, under
            // the authority package name plus .fileprovider.
            var uri = Uri.Parse($"content://{_context.PackageName}.fileprovider/{Path.GetRelativePath(_root, GetFilePath(path))}");
            // The MIME type comes from fileName's extension, with application/octet-stream for an
            // unknown one.
            _currentActivity().StartActivity(new Intent(Intent.ActionView).SetDataAndType(uri, MimeAssistant.GetMimeType(Path.GetExtension(fileName), "application/octet-stream")));
        }

        public string ReadFileContent(string path) => File.ReadAllText(GetFilePath(path));

        public Task<string> ReadFileContentAsync(string path) => File.ReadAllTextAsync(GetFilePath(path));

        public void WriteOrCreate(string path, string content) => File.WriteAllText(GetFilePath(path), content);

        public string CypherString(string value)
        {
            // Null and empty strings come back unchanged, in DecypherString too.
            if (string.IsNullOrEmpty(value))
                return value;
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // Aes.Create makes a random IV, so equal inputs give different outputs. Example:
                // "abc" pads to one 16-byte block; with the IV that is 32 bytes, 44 Base64
                // characters.
                var cypher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
                return Convert.ToBase64String(aes.IV.Concat(cypher).ToArray());
            }
        }

        public string DecypherString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var bytes = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // The first 16 bytes are the IV, the rest the cypher; text that is not Base64
                // throws FormatException.
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
            }
        }

        private byte[] Key()
        {
            var file = Path.Combine(_root, ".key");
            // The key is read from disk on each call; once written it must stay, as a new key
            // would leave strings cyphered before unreadable.
            if (!File.Exists(file))
                File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
            return File.ReadAllBytes(file);
        }
    }
}
