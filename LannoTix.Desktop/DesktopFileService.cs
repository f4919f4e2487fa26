/*
 * Resolves every relative path against a per-user "LannoTix" folder under the application-data
 * folder, and creates missing folders before writes. CypherString and DecypherString use AES in
 * CBC mode with a 32-byte key. Key creates that key in key.bin in the same folder on first use.
 * Each ciphertext carries its IV in front, so deciphering needs only the key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace LannoTix.Desktop
{
    /// <summary>
    /// The desktop's files, under the user's app-data folder. Ciphering uses a key kept in that folder.
    /// </summary>
    public class DesktopFileService : IFileService
    {
        /// <summary>
        /// The folder is created when the type is first used, and FullName gives its absolute path.
        /// </summary>
        public static readonly string Folder = Directory.CreateDirectory(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "LannoTix")).FullName;

        /// <summary>
        /// Path.Combine returns path unchanged when it is already rooted, so the full paths handed
        /// out by GetFilePath and GetFiles can be passed back in.
        /// </summary>
        private static string Full(string path) => Path.Combine(Folder, path);

        public string GetFilePath(string fileName) => Full(fileName);

        public string GetFilePath(string folder, string fileName)
        {
            Directory.CreateDirectory(Full(folder));
            return Path.Combine(Full(folder), fileName);
        }

        public bool FileExists(string path) => File.Exists(Full(path));

        public void Delete(string path) => File.Delete(Full(path));

        public IEnumerable<string> GetFiles(string folder) =>
            Directory.Exists(Full(folder)) ? Directory.GetFiles(Full(folder)) : Enumerable.Empty<string>();

        public long GetFileSize(string path) => new FileInfo(Full(path)).Length;

        public void Move(string source, string destination) => File.Move(Full(source), Full(destination), true);

        public Task<Stream> OpenAsync(FileAccess access, string path, CancellationToken token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            // Read opens an existing file only. Write creates the file or truncates it. ReadWrite
            // opens or creates the file without truncating it. The caller owns the stream and
            // disposes it.
            var mode = access == FileAccess.Read ? FileMode.Open : access == FileAccess.Write ? FileMode.Create : FileMode.OpenOrCreate;
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public void PreviewFile(string fileName, string path) => Device.OpenUri(new Uri(Full(path)));

        public string ReadFileContent(string path) => File.ReadAllText(Full(path));

        public Task<string> ReadFileContentAsync(string path) => File.ReadAllTextAsync(Full(path));

        public void WriteOrCreate(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            File.WriteAllText(Full(path), content);
        }

        public string CypherString(string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // Aes.Create makes a fresh random IV, so the same text ciphers differently each
                // time.
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
                // The result is Base64 of the IV followed by the ciphertext.
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public string DecypherString(string value)
        {
            var data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                // The first 16 bytes, one AES block, are the IV that CypherString put in front;
                // the rest is the ciphertext.
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }

        /// <summary>The user's key, made on first use.</summary>
        private static byte[] Key()
        {
            var file = Full("key.bin");
            // If key.bin is removed, a new key is made, and values ciphered before can no longer
            // be deciphered.
            if (!File.Exists(file))
                File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
            return File.ReadAllBytes(file);
        }
    }
}
