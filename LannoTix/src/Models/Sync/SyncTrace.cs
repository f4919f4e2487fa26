/*
 * Records one synchronization run: its type, status, start and end times, a message, error details
 * and a text log of timed steps. A caller starts with StartTimer, calls AddStep after each stage
 * and finishes with StopTimer. ComputeDuration, called after that, turns the two dates into the
 * Duration string. The stopwatches and the started flag are private and exist only in memory, and
 * Duration is not serialized.
 */
using System;
using System.Diagnostics; 
using LannoTix.Interfaces;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Newtonsoft.Json;

namespace LannoTix.Models.Sync
{
    public class SyncTrace
    {
        public SyncTrace(SyncType type)
        {
            SyncType = type;
            // A new trace stays Pending until SetMessage or SetExceptionInfo changes it.
            Status = MessageType.Pending;
        }

        [JsonProperty(PropertyName = "st")]
        public SyncType SyncType { get; set; }

        [JsonProperty(PropertyName = "sa")]
        public MessageType Status { get; set; }

        [JsonProperty(PropertyName = "sd")] 
        public DateTime StartDate { get; set; }

        [JsonProperty(PropertyName = "ed")] 
        public DateTime EndDate { get; set; }

        [JsonProperty(PropertyName = "t")]
        public string Timer { get; set; }

        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "em")]
        public string ErrorInfo { get; set; }

        [JsonIgnore]
        public string Duration { get; set; }

        public void ComputeDuration()
        {
            // Needs EndDate, which only StopTimer sets. "### ###" rounds to whole milliseconds and
            // puts a space between digit groups, so 1234.6 becomes "1 235 ms".
            Duration = (EndDate - StartDate).TotalMilliseconds.ToString("### ###") + " ms"; 
        }

        public void SetExceptionInfo(Exception e, string message)
        {
            Message = message;
            Status = MessageType.Error;
            // Only the outer exception's type, message and stack trace are kept; inner exceptions
            // are not included.
            ErrorInfo = $"{e.GetType()} : {e.Message}\n{e.StackTrace}";
        }

        public void SetMessage(MessageType status, string message)
        {
            Status = status;
            Message = message;
        }

        private Stopwatch _timer;
        private Stopwatch _intermediate;
        private bool _isStarted;
        
        /// <summary>
        /// Calling StartTimer again replaces both stopwatches and restarts the log from "Start".
        /// </summary>
        public void StartTimer()
        {
            StartDate = MobileUnity.Resolve<IDateTimeService>().Now;
            Timer = "Start \n";
            _timer = new Stopwatch();
            _timer.Start();

            _intermediate = new Stopwatch();
            _intermediate.Start();

            _isStarted = true;
        }

        public void AddStep(string stepDescription)
        {
            // Before StartTimer, or after StopTimer, steps are dropped without notice.
            if (!_isStarted)
                return;

            var elapsed = _timer.Elapsed;
            _intermediate.Stop();
            // Each line holds the total time since start, then in brackets the time since the
            // previous step. A step at 1500 ms total that comes 300 ms after the previous one
            // reports 1500, then 300.
            Timer += $"{stepDescription} : {elapsed.TotalMilliseconds:### ###} ms ({_intermediate.Elapsed.TotalMilliseconds:### ###} ms)\n";
            _intermediate.Restart();
        }

        public void StopTimer()
        {
            // Uses the stopwatches that StartTimer creates, so StartTimer must run first.
            _timer.Stop();
            _intermediate.Stop();
            var elapsed = _timer.Elapsed;
            Timer += $"Stop : {elapsed.TotalMilliseconds:### ###} ms ({_intermediate.Elapsed.TotalMilliseconds:### ###} ms)";
            EndDate = MobileUnity.Resolve<IDateTimeService>().Now;
            _isStarted = false;
        }
    }
}
