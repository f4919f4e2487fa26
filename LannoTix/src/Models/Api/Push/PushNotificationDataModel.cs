/*
 * Turns a push payload's string dictionary into typed fields. The constructor matches each key
 * against property names and parses numeric entries through ParseInt, leaving anything missing or
 * unparsable at its default.
 */
using System;
using System.Collections.Generic;

namespace LannoTix.Models.Api.Push
{
    public class PushNotificationDataModel
    {
        public PushNotificationDataModel()
        {
        }
        public PushNotificationDataModel(IDictionary<string, string> data)
        {
            foreach (KeyValuePair<string, string> d in data)
            {
                // Keys match through nameof, so they must equal the property names exactly, case
                // included; unknown keys are ignored.
                switch (d.Key)
                {
                    case nameof(Title):
                        Title = d.Value;
                        break;
                    case nameof(Body):
                        Body = d.Value;
                        break;
                    case nameof(ChannelId):
                        ChannelId = d.Value;
                        break;
                    case nameof(AppointmentId):
                        AppointmentId = ParseInt(d.Value);
                        break;
                    case nameof(PatientId):
                        PatientId = ParseInt(d.Value);
                        break;
                    case nameof(NotificationRedirection):
                        int? code = ParseInt(d.Value);
                        if (code.HasValue)
                        {
                            // The cast accepts any integer, so a code outside the enum's named
                            // values is stored as is. Without a parsable code the property stays
                            // at its default of 0.
                            NotificationRedirection = (NotificationRedirection)code.Value;
                        }
                        break;
                }
            }
        }
        private static int? ParseInt(string val)
        {
            // Empty or non-numeric text yields null: "42" gives 42, and "abc" gives null.
            if (string.IsNullOrEmpty(val)) return null;
            try
            {
                return int.Parse(val);
            }
            catch (FormatException)
            {
                return null;
            }
        }
        public string Title { get; set; }
        public string Body { get; set; }
        public int? AppointmentId { get; set; }
        public int? PatientId { get; set; }
        public string ChannelId { get; set; }
        public NotificationRedirection NotificationRedirection { get; set; }
    }
}
