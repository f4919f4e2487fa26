/*
 * Sends a handled exception to App Center Crashes, tagged under the key user with the current
 * office physician taken from UserSettings.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using LannoTix.Models.Local;

namespace LannoTix.Helpers
{
    public static class CrashesHelper
    {
        public static void TrackError(Exception e, Dictionary<string, string>? properties = null)
        {
            if (properties == null)
            {
                properties = new Dictionary<string, string>();
            }
            var user = UserSettings.Current?.OfficePhysicians?.Current;
            // A user value supplied by the caller wins, and the caller's dictionary is changed in
            // place.
            if (!properties.ContainsKey("user") && user != null)
            {
                properties.Add("user", user);
            }
            
            // A null exception sends nothing.
            if (e != null)
            {
                Crashes.TrackError(e, properties);
            }
        }
    }
}
