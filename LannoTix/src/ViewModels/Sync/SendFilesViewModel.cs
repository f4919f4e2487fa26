/*
 * Page view model for sending files that declares no members of its own.
 */
using Mobile.Core.ViewModels;

namespace LannoTix.ViewModels.Sync
{
    public class SendFilesViewModel : PageViewModelBase
    {

    }
}
