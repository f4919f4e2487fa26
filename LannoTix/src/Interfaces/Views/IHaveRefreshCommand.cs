/*
 * Gives a view an awaitable Refresh entry point that callers can trigger.
 */
using System.Threading.Tasks;

namespace LannoTix.Interfaces.Views
{
    public interface IHaveRefreshCommand
    {
        Task Refresh();
    }
}
