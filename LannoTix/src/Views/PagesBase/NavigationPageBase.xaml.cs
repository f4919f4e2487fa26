/*
 * Navigation page with white bar text and background and the theme's bar color.
 */
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.PagesBase
{
	public class NavigationPageBase : NavigationPage
	{
        public NavigationPageBase()
	    {
	        BarTextColor = Color.White;
	        Background = Brush.White;
	        BarBackgroundColor = Theme.BarBackgroundColor;
	    }

        public NavigationPageBase(Page page) : base(page)
        {
            BarTextColor = Color.White;
            Background = Brush.White;
            BarBackgroundColor = Theme.BarBackgroundColor;

            // Only this constructor, which takes a root page, also sets BarBackground as a solid
            // brush, and only on the WPF platform.
            if (Device.RuntimePlatform == "WPF")
            {
                BarBackground = new SolidColorBrush(Theme.BarBackgroundColor);
            }
        }
    }
}
