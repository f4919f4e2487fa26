/*
 * Declares a Grid subclass with an empty constructor and no added behaviour.
 */
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public class GesturePanel : Grid
    {
        public GesturePanel()
        {
        }
    }
}
