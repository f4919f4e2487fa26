/*
 * Sync status filter, all, new or updated, with French labels in Description.
 */
using System.ComponentModel;

namespace LannoTix.Models.Enums
{
    public enum SyncStatusFilterEnum
    {
        [Description("Tout")]
        All,
        [Description("Nouveaux")]
        New,
        [Description("Modifiés")]
        Updated,
    }
}
