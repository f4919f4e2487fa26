/*
 * Empty subclass of the RangeSlider control that adds no members of its own.
 */
using Xamarin.Forms;
using Xamarin.RangeSlider.Forms;

namespace LannoTix.Views.Renderers
{
    public class CustomRangeSlider: RangeSlider
    {
    }
}
