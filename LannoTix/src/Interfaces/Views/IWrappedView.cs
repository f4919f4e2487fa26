/*
 * A view hosted inside a ContentPageBase, with a title and awaitable appearing and disappearing
 * hooks the parent page can forward.
 */
using LannoTix.Views.PagesBase;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.Views
{
    public interface IWrappedView
    {
        string Title { get; }

        Task OnAppearing();
        Task OnDisappearing();

        ContentPageBase ParentPage { get; set; }
    }
}
