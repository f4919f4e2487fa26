/*
 * Subclasses Image without adding any members or behavior.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public class BluredImage : Image
    {
    }
}
