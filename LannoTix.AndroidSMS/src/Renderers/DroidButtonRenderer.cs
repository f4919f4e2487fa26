/*
 * Renders Xamarin.Forms buttons on Android with no state list animator, so the native button does
 * not animate its elevation when pressed or enabled.
 */
using Android.Animation;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;

namespace LannoTix.AndroidSMS.Renderers
{
  public class DroidButtonRenderer : ButtonRenderer
  {
    public DroidButtonRenderer(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
    {
      base.OnElementChanged(e);

      if (Control != null)
      {
        Control.StateListAnimator = null;
      }
    }
  }
}
