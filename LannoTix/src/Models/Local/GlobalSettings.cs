/*
 * Keeps app-wide settings in one local JSON file and exposes them through the static Current
 * instance. Initialize must run before Save or any use of Current, because Save serializes Current
 * and reads its trace list directly. Initialize reads the file through the resolved IFileService
 * and falls back to a fresh default object when the file is missing, empty or unparseable. Sync
 * traces are appended under a static lock, and the newest one receives AddMessage and AddStep
 * text. Save trims the list to the last 30 traces before writing.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models.Sync;
using LannoTix.Models.Api;
using LannoTix.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Helpers;

namespace LannoTix.Models.Local
{
    public class GlobalSettings
    {
        /// <summary>
        /// Static so that AddSyncTrace and Save share it, which stops a trace from being appended
        /// while Save trims or serializes the list.
        /// </summary>
        private static readonly object TraceLock = new object();
        /// <summary>
        /// Per-instance lock that serializes GetNotificationId, so two callers cannot read the same
        /// counter value.
        /// </summary>
        private readonly object _notificationLock = new object();

        [JsonProperty(PropertyName = "u")]
        public string LastUsername { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string LastPassword { get; set; }
        [JsonProperty(PropertyName = "a")]
        public bool AutoConnect { get; set; }
        [JsonProperty(PropertyName = "n")]
        public int LastNotificationId { get; set; }
        [JsonProperty(PropertyName = "ls")]
        public DateTime LastSmsBackground { get; set; }
        [JsonProperty(PropertyName = "lvc")]
        public DateTime LastVersionCheck { get; set; }
        [JsonProperty(PropertyName = "lv")]
        public IEnumerable<ApplicationVersion> LastVersions { get; set; }
        [JsonProperty(PropertyName = "smst")]
        public Dictionary<string, string> SmsReminderTexts { get; set; }
        [JsonProperty(PropertyName = "pt")]
        public string PushToken { get; set; }
        [JsonProperty(PropertyName = "opt")]
        public string OldPushToken { get; set; }
        [JsonProperty(PropertyName = "st")]
        public List<SyncTrace> SyncTraces { get; set; }
        [JsonProperty(PropertyName = "lc")]
        public int LaunchCount { get; set; }
        [JsonProperty(PropertyName = "lnvn")]
        public DateTime? LastNewVersionNotification { get; set; }

        /// <summary>
        /// Creates the trace list on first use and makes the new trace current, so later AddMessage
        /// and AddStep calls write into it. It does not persist anything; the trace reaches disk
        /// only on the next Save.
        /// </summary>
        public SyncTrace AddSyncTrace(SyncType type)
        {
            lock (TraceLock)
            {
                var newTrace = new SyncTrace(type);
                if(SyncTraces == null)
                {
                    SyncTraces = new List<SyncTrace>();
                }
                _currentTrace = newTrace;
                SyncTraces.Add(_currentTrace);
                return _currentTrace;
            }
        }

        /// <summary>
        /// Appends the text and a newline to the current trace's Timer string. The call is silently
        /// ignored when no trace has been started.
        /// </summary>
        public void AddMessage(string message)
        {
            if(_currentTrace == null)
            {
                return;
            }
            _currentTrace.Timer += message + "\n";
        }

        public void AddStep(string message)
        {
            if (_currentTrace == null)
            {
                return;
            }
            _currentTrace.AddStep(message);
        }

        /// <summary>
        /// A private field, so Newtonsoft's default contract skips it. After a reload no trace is
        /// current until AddSyncTrace runs again.
        /// </summary>
        SyncTrace _currentTrace = null;

        public GlobalSettings()
        { }

        public static GlobalSettings Current { get; private set; }

        private const string Filename = "local-settings.dat";

        /// <summary>
        /// Increments and persists the counter before returning the new value. For example, a
        /// stored 4 becomes 5, is saved, and 5 is returned. Save writes Current rather than this
        /// instance.
        /// </summary>
        public int GetNotificationId()
        {
            int ret;
            lock (_notificationLock)
            {
                ret = LastNotificationId;
                LastNotificationId = ret + 1;
                Save();
                ret = LastNotificationId;
            }
            return ret;
        }

        /// <summary>
        /// Returns true at most once per local calendar day and records the date on the first call.
        /// For example, a last notification from yesterday stores today and returns true, and a
        /// second call the same day returns false.
        /// </summary>
        public bool ShouldNotifyNewVersion()
        {
            DateTime currentVersionDate = DateTime.Now.Date;

            if (LastNewVersionNotification == null)
            {
                LastNewVersionNotification = currentVersionDate;
                Save();
                return true;
            }
            else
            {
                DateTime lastNotification = LastNewVersionNotification.Value;

                if (lastNotification.Date == currentVersionDate)
                {
                    return false;
                }
                LastNewVersionNotification = currentVersionDate;
                Save();
                return true;
            }
        }

        public bool AutoLogin() => AutoConnect && !string.IsNullOrEmpty(LastUsername);

        /// <summary>
        /// Returns true if settings are already loaded, if the file is loaded, or if the file is
        /// empty. It returns false only when the file is missing, and only that case reports an
        /// error, and only for background callers.
        /// </summary>
        public static bool Initialize(bool isBackGround = false)
        {
            if(Current != null)
            {
                return true;
            }
            var fileService = MobileUnity.Resolve<IFileService>();
            if (!fileService.FileExists(Filename))
            {
                Current = new GlobalSettings();
                if(isBackGround)
                {
                    LogHelper.ReportErrorOrSave(new MobileExceptionReport { Message = "Cannot initialize global settings" }, false);
                }
                return false;
            }
            string fileContent = fileService.ReadFileContent(Filename);
            if (string.IsNullOrEmpty(fileContent))
            {
                Current = new GlobalSettings();
                return true;
            }
            try
            {
                // Current is still null at this point, so a JsonReaderException leaves it null and
                // the check below substitutes defaults. Other exception types propagate.
                Current = JsonConvert.DeserializeObject<GlobalSettings>(fileContent);
            }
            catch (JsonReaderException)
            {
            }
            if(Current == null)
            {
                Current = new GlobalSettings();
            }
            return true;
        }

        public static void Save()
        {
            lock (TraceLock)
            {
                var traces = Current.SyncTraces;
                // Keeps the newest 30 traces. For example, with 35 traces Skip(5) drops the five
                // oldest.
                if (traces != null && traces.Any() && traces.Count > 30)
                {
                    Current.SyncTraces = Current.SyncTraces.Skip(traces.Count - 30).ToList();
                }

                var fileService = MobileUnity.Resolve<IFileService>();
                string contentToSave = JsonConvert.SerializeObject(Current);
                fileService.WriteOrCreate(Filename, contentToSave);
            }
        }
    }
}
