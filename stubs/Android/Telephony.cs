// Stand-in for Android.Telephony (Mono.Android): the phone's radio and SIM cards, kept by Android.Host.Phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Host;

namespace Android.Telephony
{
    public enum SmsResultError
    {
        GenericFailure = 1,
        RadioOff = 2,
        NullPdu = 3,
        NoService = 4
    }

    public class SmsManager : Java.Lang.Object
    {
        // The GSM 7-bit alphabet (basic set): texts in it take 160 characters a part, others 70 (UCS-2).
        private const string Gsm7 = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        private readonly int _subscriptionId;

        private SmsManager(int subscriptionId)
        {
            _subscriptionId = subscriptionId;
        }

        /// <summary>The manager of the default SIM (the first one).</summary>
        public static SmsManager Default => new SmsManager(Phone.Sims.FirstOrDefault()?.SubscriptionId ?? -1);

        public static SmsManager GetSmsManagerForSubscriptionId(int subscriptionId) => new SmsManager(subscriptionId);

        /// <summary>Splits a text into SMS parts: 153 characters a part when it is longer than 160 (67 of 70 out of GSM 7-bit).</summary>
        public IList<string> DivideMessage(string text)
        {
            var gsm = text.All(c => Gsm7.IndexOf(c) >= 0);
            int single = gsm ? 160 : 70, part = gsm ? 153 : 67;
            if (text.Length <= single)
                return new List<string> { text };
            return Enumerable.Range(0, (text.Length + part - 1) / part).Select(i => text.Substring(i * part, Math.Min(part, text.Length - i * part))).ToList();
        }

        public void SendTextMessage(string destinationAddress, string scAddress, string text, PendingIntent sentIntent, PendingIntent deliveryIntent) =>
            Phone.Transmit(_subscriptionId, destinationAddress, new List<string> { text }, new List<PendingIntent> { sentIntent }, new List<PendingIntent> { deliveryIntent });

        public void SendMultipartTextMessage(string destinationAddress, string scAddress, IList<string> parts, IList<PendingIntent> sentIntents, IList<PendingIntent> deliveryIntents) =>
            Phone.Transmit(_subscriptionId, destinationAddress, parts, sentIntents, deliveryIntents);
    }

    public enum SimState
    {
        Absent = 1,
        Ready = 5
    }

    public class SignalStrength : Java.Lang.Object
    {
        /// <summary>0 (none) to 4 bars.</summary>
        public int Level { get; internal set; }
    }

    public class TelephonyManager : Java.Lang.Object
    {
        public SimState SimState => Phone.Sims.Count > 0 ? SimState.Ready : SimState.Absent;

        /// <summary>No signal with the radio off (airplane mode) or without a SIM.</summary>
        public SignalStrength SignalStrength => new SignalStrength
        {
            Level = Phone.Setting("global", Android.Provider.Settings.Global.AirplaneModeOn) == "1" || Phone.Sims.Count == 0 ? 0 : Phone.SignalLevel
        };
    }

    public class SubscriptionInfo : Java.Lang.Object
    {
        public SubscriptionInfo(int subscriptionId, int simSlotIndex)
        {
            SubscriptionId = subscriptionId;
            SimSlotIndex = simSlotIndex;
        }

        public int SubscriptionId { get; }
        public int SimSlotIndex { get; }
    }

    /// <summary>The active SIM cards; reading them needs READ_PHONE_STATE.</summary>
    public class SubscriptionManager : Java.Lang.Object
    {
        public IList<SubscriptionInfo> ActiveSubscriptionInfoList => Check(() => Phone.Sims.Count == 0 ? null : Phone.Sims.ToList());

        public int ActiveSubscriptionInfoCount => Check(() => Phone.Sims.Count);

        private static T Check<T>(Func<T> read)
        {
            if (!Phone.IsGranted("READ_PHONE_STATE"))
                throw new Java.Lang.SecurityException("getActiveSubscriptionInfoList: " + Phone.PackageName + " does not have android.permission.READ_PHONE_STATE.");
            return read();
        }
    }
}
