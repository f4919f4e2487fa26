/*
 * Sends exception reports to the error API and keeps pending reports on disk until a post
 * succeeds. Each report is first queued in a temp file, then posted, and removed from the queue
 * only when the post succeeds. A second file holds the key "message type version" of every report
 * already recorded, and reports with a known key are skipped unless forced. SendExceptions later
 * resends what is left in the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Newtonsoft.Json;

namespace LannoTix.Helpers
{
    public class LogHelper
    {
        public static readonly TimeSpan TimeOut = new TimeSpan(0, 0, 20);

        private const string ReportsToSendFileName = "errorsTemp.dat";
        private const string ErrorsFilePath = "errors.dat";

        /// <summary>
        /// Loaded from the errors file on first use and then only added to, so a known key
        /// suppresses reports for as long as the file exists.
        /// </summary>
        private static List<string> _lastErrorMessages;

        public static async Task ReportErrorOrSave(Exception exception, string app, string user)
        {
            var deviceApi = MobileUnity.Resolve<IDeviceApi>();

            var targetIdiom = deviceApi?.Platform ?? "Idiom not found";
            var version = deviceApi?.Version;

            // Each inner exception of an aggregate is reported on its own, but the aggregate
            // itself and the deeper inner chains of those exceptions are not.
            if (exception is AggregateException aggregateException)
            {
                foreach (var exc in aggregateException.InnerExceptions)
                {
                    await ReportErrorOrSave(new MobileExceptionReport(exc, "MRK - " + app + " " + targetIdiom + " inner aggregate : ", version, user), false);
                }

                return;
            }

            await ReportErrorOrSave(new MobileExceptionReport(exception, "MRK - " + app + " " + targetIdiom, version, user), false);

            var inner = exception.InnerException;

            // Follows the InnerException chain for at most three levels below the top exception.
            for (var i = 0; i < 3; i++)
            {
                if (inner == null)
                {
                    break;
                }

                await ReportErrorOrSave(new MobileExceptionReport(inner, $"MRK - {app} inner exception {i} {targetIdiom}", version, user), false);

                inner = inner.InnerException;
            }
        }

        public static Task ReportErrorOrSave(Exception exception)
        {
            var userName = UserSettings.GetUserName();
            var app = AppConfig.IsSmsApp ? " SMS" : "";

            return ReportErrorOrSave(exception, app, userName);
        }

        /// <summary>
        /// Resends every report still waiting with force set. Reports that are posted are removed,
        /// and the file is deleted once none remain; reports that fail again are kept.
        /// </summary>
        public static async Task SendExceptions()
        {
            // ReportsToSend reads the file again on each access, so the check after the loop sees
            // what the forced sends removed.
            if (ReportsToSend == null || !ReportsToSend.Any())
            {
                return;
            }

            // Iterates over a snapshot because each send rewrites the stored list.
            foreach (var report in ReportsToSend.ToList())
            {
                await ReportErrorOrSave(report, true);
            }

            if (ReportsToSend.Any())
            {
                return;
            }

            MobileUnity
                .Resolve<IFileService>()
                .Delete(ReportsToSendFileName);
        }

        public static Task ReportErrorOrSave(string type, string message, bool force = false)
        {
            return ReportErrorOrSave(new MobileExceptionReport { Message = message, Type = type }, force);
        }

        public static async Task ReportErrorOrSave(MobileExceptionReport e, bool force = false)
        {
            var result = e.Message + " " + e.Type + " " + e.Version;
            // Duplicate key; force bypasses the check, and SendExceptions uses it for retries.
            if (!force && LastErrorMessages.Contains(result))
            {
                return;
            }

            try
            {
                // AddToTemp returns 0 when the key is already known, which is the case for a
                // forced resend. The stored report's own Id is then removed on success; for
                // example, resending report 3 removes entry 3.
                var lastId = AddToTemp(e);

                var rest = new RestServiceBase();
                await rest.PostJson<object>(AccessPoint.ApiName[ApiAccessPoint.Error], e, false);

                if (rest.IsSuccess)
                {
                    RemoveFromTemp(lastId == default ? e.Id : lastId);
                }
            }
            catch (Exception)
            {
                // This has an effect only if the failure came before AddToTemp recorded the key;
                // otherwise the known key makes it do nothing.
                AddToTemp(e);

                // ignored
            }
        }

        /// <summary>
        /// Records the key and rewrites the whole errors file. It returns false for a key that is
        /// already known, and that return value tells AddToTemp not to queue again.
        /// </summary>
        private static bool AddToOldLogs(MobileExceptionReport e)
        {

            var result = e.Message + " " + e.Type + " " + e.Version;
            if (LastErrorMessages.Contains(result))
            {
                return false;
            }

            LastErrorMessages.Add(result);
            MobileUnity
                .Resolve<IFileService>()
                .WriteOrCreate(ErrorsFilePath, JsonConvert.SerializeObject(LastErrorMessages));

            return true;
        }
        private static void RemoveFromTemp(int id)
        {
            var reports = ReportsToSend;
            var dup = reports.FirstOrDefault(x => x.Id == id);
            if (dup == null)
            {
                return;
            }

            reports.Remove(dup);

            MobileUnity
                .Resolve<IFileService>()
                .WriteOrCreate(ReportsToSendFileName, JsonConvert.SerializeObject(reports));
        }

        private static int AddToTemp(MobileExceptionReport e)
        {
            if (!AddToOldLogs(e))
            {
                return default;
            }

            var reports = ReportsToSend;
            // Ids are the current maximum plus one, so stored ids 1, 2 and 5 give 6, and an empty
            // queue gives 1.
            var id = reports.Any() ? reports.Max(x => x.Id) + 1 : 1;

            e.Id = id;
            reports.Add(e);

            MobileUnity
                .Resolve<IFileService>()
                .WriteOrCreate(ReportsToSendFileName, JsonConvert.SerializeObject(reports));

            return id;
        }

        private static List<string> LastErrorMessages => _lastErrorMessages ??
                                                         (_lastErrorMessages =
                                                             LoadErrorMessages<List<string>>(ErrorsFilePath));

        /// <summary>
        /// Not cached, so every change to the returned list must be written back to the file, as
        /// AddToTemp and RemoveFromTemp do.
        /// </summary>
        private static List<MobileExceptionReport> ReportsToSend => LoadErrorMessages<List<MobileExceptionReport>>(ReportsToSendFileName);

        /// <summary>
        /// A missing file, empty content or any exception while reading gives a new empty T instead
        /// of failing.
        /// </summary>
        private static T LoadErrorMessages<T>(string filePath)
            where T : new()
        {
            try
            {
                var fileService = MobileUnity.Resolve<IFileService>();

                if (!fileService.FileExists(filePath))
                {
                    return new T();
                }

                var json = fileService.ReadFileContent(filePath);
                return string.IsNullOrEmpty(json) ? new T() : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return new T();
            }
        }
    }
}
