/*
 * Keeps the settings as one JSON object mapping names to integers in settings.json. Each Add reads
 * the whole file, changes one entry and writes everything back.
 */
using System.Collections.Generic;
using System.IO;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Desktop
{
    /// <summary>
    /// The desktop's settings: a JSON file of numbers in the app-data folder (a flag is 0 or 1).
    /// </summary>
    public class DesktopSettingsAccessor : ISettingsAccessor
    {
        /// <summary>
        /// The field's name hides System.IO.File, so the calls below use the full name.
        /// </summary>
        private static readonly string File = Path.Combine(DesktopFileService.Folder, "settings.json");

        public void Add(string key, int value)
        {
            var settings = Read();
            settings[key] = value;
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(settings));
        }

        public void Add(string key, bool value) => Add(key, value ? 1 : 0);

        /// <summary>
        /// A key that was never stored reads as 0, which ReadBoolean reads as false.
        /// </summary>
        public int ReadInt(string key) => Read().TryGetValue(key, out var value) ? value : 0;

        public bool ReadBoolean(string key) => ReadInt(key) != 0;

        private static Dictionary<string, int> Read() => System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, int>();
    }
}
