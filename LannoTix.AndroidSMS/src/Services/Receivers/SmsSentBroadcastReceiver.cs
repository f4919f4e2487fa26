/*
 * Shows a short toast that describes the result of an SMS send, read from the broadcast's
 * ResultCode.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Widget;

namespace LannoTix.AndroidSMS.Services.Receivers
{
  [BroadcastReceiver(Enabled = true, Exported = true)]
  public class SmsSentBroadcastReceiver : BroadcastReceiver
  {
    public override void OnReceive(Context context, Intent intent)
    {
      // ResultCode is cast to int so the success code and the SmsResultError values can be
      // compared in one switch. Any other code shows no toast.
      switch ((int)ResultCode)
      {
        case (int)Result.Ok:
          //SMS sent.
          ContentValues values = new ContentValues();
          Toast.MakeText(Application.Context, "SMS sent", ToastLength.Short).Show();
          break;
        
        case (int)SmsResultError.GenericFailure:
          Toast.MakeText(Application.Context, "Generic failure", ToastLength.Short).Show();
          break;
        
        case (int)SmsResultError.NoService:
          Toast.MakeText(Application.Context, "No service", ToastLength.Short).Show();
          break;
        
        case (int)SmsResultError.NullPdu:
          Toast.MakeText(Application.Context, "Null PDU", ToastLength.Short).Show();
          break;
        
        case (int)SmsResultError.RadioOff:
          Toast.MakeText(Application.Context, "Radio off", ToastLength.Short).Show();
          break;
      }
    }
  }
}
