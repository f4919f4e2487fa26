/*
 * Primary toolbar item that calls Refresh on the given view model when clicked, with a
 * per-platform icon.
 */
using LannoTix.Interfaces.Views;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.PagesBase
{
	public class ToolbarRefresh : ToolbarItem
	{
        public ToolbarRefresh(IHaveRefreshCommand vm)
        {
            Text = "Rafraichir";

            // iOS, Android and UWP each get an icon; any other platform shows only the text.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    Icon = "UIBarButtonRefresh";
                    break;

                case Device.Android:
                    Icon = "ic_action_refresh.png";
                    break;

                case Device.UWP:
                    Icon = "Assets/Icons/reload.png";
                    break;
            }

            Order = ToolbarItemOrder.Primary;

            Clicked += async (s, e) => await vm.Refresh();
        }
	}
}
