using LannoTix.Interfaces.Sync;
using Mobile.Core.Helpers;

namespace LannoTix.Desktop.Sync
{
    /// <summary>
    /// The desktop's sync with the practice software, registered by the desktop start before AppWpf builds its
    /// UploadDataFilesViewModel.
    /// </summary>
    public static class DesktopSync
    {
        public static void Register()
        {
            MobileUnity.RegisterType<IBridgeService, BridgeService>();
            MobileUnity.RegisterType<IUploadDataFilesService, UploadDataFilesService>();
        }
    }
}
