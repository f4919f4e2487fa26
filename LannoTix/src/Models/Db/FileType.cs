/*
 * Broad file categories for documents; Unknow is 0, so it is the default for an unset value.
 */
namespace LannoTix.Models.Db
{
    public enum FileType
    {
        Unknow,
        Archive,
        Audio,
        Calendar,
        Code,
        Excel,
        Image,
        PowerPoint,
        Pdf,
        Text,
        Video,
        Word
    }
}
