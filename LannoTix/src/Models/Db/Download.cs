/*
 * Pairs an identifier with a temporary and a final file path.
 */
namespace LannoTix.Models.Db
{
    public class Download
    {
        public int Id { get; set; }
        public string FinalPath { get; set; }
        public string TempPath { get; set; }
    }
}
