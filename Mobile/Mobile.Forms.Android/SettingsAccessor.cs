/*
 * Writes and reads int and bool settings in one shared-preferences file; Apply saves in the
 * background, so a write returns before it reaches disk.
 */
using Android.App;
using Android.Content;
using Mobile.Core.Interfaces;

namespace Mobile.Forms.Android
{
    /// <summary>Settings kept in the app's default shared preferences.</summary>
    public class SettingsAccessor : ISettingsAccessor
    {
        private static ISharedPreferences Preferences =>
            Application.Context.GetSharedPreferences(Application.Context.PackageName + "_preferences", FileCreationMode.Private);

        public void Add(string key, int value) => Preferences.Edit().PutInt(key, value).Apply();

        public void Add(string key, bool value) => Preferences.Edit().PutBoolean(key, value).Apply();

        /// <summary>
        /// A missing key reads as 0 or false, the same as a stored 0 or false.
        /// </summary>
        public int ReadInt(string key) => Preferences.GetInt(key, 0);

        public bool ReadBoolean(string key) => Preferences.GetBoolean(key, false);
    }
}
