using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Files of the app's storage. A bare file name is taken in the app's folder; a full path as is.
    /// </summary>
    public interface IFileService
    {
        string GetFilePath(string fileName);
        string GetFilePath(string folder, string fileName);
        bool FileExists(string path);
        void Delete(string path);
        /// <summary>Full paths of the files of folder ("" is the app's folder).</summary>
        IEnumerable<string> GetFiles(string folder);
        long GetFileSize(string path);
        void Move(string source, string destination);
        Task<Stream> OpenAsync(FileAccess access, string path, CancellationToken token);
        /// <summary>Opens the file in an external viewer.</summary>
        void PreviewFile(string fileName, string path);
        string ReadFileContent(string path);
        Task<string> ReadFileContentAsync(string path);
        void WriteOrCreate(string path, string content);
        /// <summary>Reversible encryption; DecypherString(CypherString(x)) == x.</summary>
        string CypherString(string value);
        string DecypherString(string value);
    }
}
