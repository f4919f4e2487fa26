/*
 * Renders Entry controls on Android as single-line fields that scroll sideways, keep the caret on
 * focus instead of selecting all text, and cut long text with an ellipsis at the end.
 */
using Android.Content;
using Android.Text;
using LannoTix.Views.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LannoTix.AndroidSMS.Renderers
{
  public class CustomEntryRenderer : EntryRenderer
  {
    public CustomEntryRenderer(Context context) : base(context)
    {
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Entry> args)
    {
      base.OnElementChanged(args);

      if (Control == null) return;

      var control = Control;

      control.SetSingleLine(true);
      control.SetHorizontallyScrolling(true);
      control.SetSelectAllOnFocus(false);
      control.Ellipsize = TextUtils.TruncateAt.End;

      // Plain Entry elements keep the single-line setup but never get password input.
      if (!(Element is CustomEntry element)) return;

      if (element.IsPassword)
      {
        control.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationPassword);
      }
    }
  }
}
