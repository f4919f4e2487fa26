/*
 * Picks one of three strings by the running Xamarin.Forms platform, throwing
 * ArgumentOutOfRangeException on any other platform.
 */
using System;
using Xamarin.Forms;


namespace LannoTix.Extensions
{
    public class PlatformExtensions
    {
        /// <summary>
        /// The caller evaluates all three arguments, even though only one is returned.
        /// </summary>
        public static string OnPlatform(string ios, string android, string uwp)
        {
            return Device.RuntimePlatform switch
            {
                Device.iOS => ios,
                Device.Android => android,
                Device.UWP => uwp,
                _ => throw new ArgumentOutOfRangeException("Platform not supported"),
            };
        }
    }
}
