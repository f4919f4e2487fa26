/*
 * Delivers SMS trace logs to the trace web service. While offline, it queues them in the persisted
 * user settings, and SendAll later flushes that queue in order once a connection is back.
 */
using Mobile.Core.Helpers;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using Plugin.Connectivity.Abstractions;
using System.Linq;
using System.Threading.Tasks;

namespace LannoTix.Services
{
    public static class SmsTraceService
    {
        public static async Task Send(SmsBulkLog smsBulkLog)
        {
            if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
            {
                var userSettings = UserSettings.Current;
                // Without user settings, an offline trace is dropped.
                if (userSettings == null) return;

                var smsTraces = userSettings.SmsTracesToSend ?? new System.Collections.Generic.List<SmsBulkLog>();
                smsTraces.Add(smsBulkLog);

                userSettings.SmsTracesToSend = smsTraces;
                userSettings.Save();
                return;
            }
            await MobileUnity.Resolve<ISmsTraceWebService>().Push(smsBulkLog);
        }

        public static async Task SendAll()
        {
            if (!MobileUnity.Resolve<IConnectivity>().IsConnected) return;

            var userSettings = UserSettings.Current;
            if (userSettings == null) return;

            var smsTraces = userSettings.SmsTracesToSend ?? new System.Collections.Generic.List<SmsBulkLog>();
            if (!smsTraces.Any()) return;

            try
            {
                // The loop iterates a copy, so removing sent traces from the list does not break
                // the enumeration.
                foreach (var smsTrace in smsTraces.ToList())
                {
                    await MobileUnity.Resolve<ISmsTraceWebService>().Push(smsTrace);
                    smsTraces.Remove(smsTrace);
                }
            }
            finally
            {
                // This runs even if a push throws. It saves only the traces not yet pushed, so
                // they are retried on the next SendAll, and the exception still propagates.
                userSettings.SmsTracesToSend = smsTraces;
                userSettings.Save();
            }
        }
    }
}
