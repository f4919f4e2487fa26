/*
 * Pairs a file name with a path as two plain settable strings, with no validation.
 */
using System.IO;

namespace LannoTix.Models.Local
{
    public class LocalFileData
    {
        public LocalFileData(string filename, string path)
        {
            Filename = filename;
            Path = path;
        }
        public string Filename { get; set; }
        public string Path { get; set; }
    }
}
