using Android.App;
using Android.Content;
using Android.Widget;

namespace LannoTix.AndroidSMS.Services.Receivers
{
  [BroadcastReceiver(Enabled = true, Exported = true)]
  public class SmsDeliveredReceiver : BroadcastReceiver
  {
    /// <summary>
    /// The delivery report of an SMS part. Nothing is stored, as for the sent report.
    /// </summary>
    public override void OnReceive(Context context, Intent intent)
    {
      var text = ResultCode == Result.Ok ? "SMS delivered" : "SMS not delivered";
      Toast.MakeText(Application.Context, text, ToastLength.Short).Show();
    }
  }
}
