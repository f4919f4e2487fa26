using Android.App;
using LannoTix.Models.Local;

namespace LannoTix.Droid
{
    /// <summary>
    /// The main phone program's Firebase messaging service: the SMS app's, except that a token received before
    /// the app has started sets up this program's services.
    /// </summary>
    [Service(Name = "lannotix.Android.MyFirebaseMessagingService", Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : AndroidSMS.Services.MyFirebaseMessagingService
    {
        public override void OnNewToken(string p0)
        {
            if (GlobalSettings.Current == null)
            {
                MainActivity.RegisterServices();
                GlobalSettings.Initialize(true);
            }

            base.OnNewToken(p0);
        }
    }
}
