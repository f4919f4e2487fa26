/*
 * Empty Xamarin.Forms view type that adds no members of its own to View.
 */
using Xamarin.Forms;

namespace LannoTix.Views.Renderers
{
    public class CameraView : View
    {
    }
}
