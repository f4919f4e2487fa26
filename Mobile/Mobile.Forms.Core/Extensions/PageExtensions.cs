using System.Linq;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Extensions
{
    public static class PageExtensions
    {
        /// <summary>
        /// True when the page, or the navigation page holding it, was pushed modally.
        /// </summary>
        public static bool IsModal(this Page page)
        {
            return page.Navigation.ModalStack.Any(modal => modal == page || modal == page.Parent);
        }
    }
}
