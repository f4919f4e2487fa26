/*
 * Loads one bulk SMS log and its per-message items for display. Initialize fetches the log by id
 * from SmsLogsRepository and derives, from the log's type, a label and whether appointment details
 * apply. It then loads the items. Date is taken from the first item's appointment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using LannoTix.Models.Db;
using LannoTix.Repositories;

namespace LannoTix.ViewModels.Reminders
{
    public class SmsLogDetailsViewModel : ViewModelBase
    {
        #region SmsBulkLog

        private SmsBulkLog _smsBulkLog;

        public SmsBulkLog SmsBulkLog
        {
            get => _smsBulkLog;
            set
            {
                if (Equals(_smsBulkLog, value))
                    return;
                _smsBulkLog = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Traces

        private IEnumerable<SmsLogItem> _traces;

        public IEnumerable<SmsLogItem> Traces
        {
            get => _traces;
            set
            {
                if (Equals(Traces, value))
                    return;
                _traces = value;
                // Date is read from the traces, so it is raised with them.
                RaisePropertyChanged(nameof(Date));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null when there are no traces or when the first trace has no appointment. Only the first
        /// trace's date is used, formatted without any prefix.
        /// </summary>
        public string Date => Traces?.FirstOrDefault()?.Appointment?.StartDateTime.ToString("dddd d MMMM");

        #endregion

        #region ShowAppointmentInfo

        private bool _showAppointmentInfo;

        public bool ShowAppointmentInfo
        {
            get => _showAppointmentInfo;
            set
            {
                if (_showAppointmentInfo == value)
                    return;
                _showAppointmentInfo = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region LogType

        private string _logType;

        public string LogType
        {
            get => _logType;
            set
            {
                if (string.Equals(_logType, value, StringComparison.Ordinal))
                    return;
                _logType = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public async Task Initialize(int id)
        {
            var smsLogsRepository = MobileUnity.Resolve<SmsLogsRepository>();
            SmsBulkLog = await smsLogsRepository.SmsBulkLog(id);
            // Logs sent to all patients or as a summary hide appointment details, while reminder
            // and by-day logs show them.
            ShowAppointmentInfo = SmsBulkLog.Type != SmsType.AllPatients && SmsBulkLog.Type != SmsType.Summary;

            // Any type other than the four listed throws ArgumentOutOfRangeException, and in that
            // case Traces is never loaded.
            switch (SmsBulkLog.Type)
            {
                case SmsType.Reminder:
                    LogType = "Rappel SMS";
                    break;
                case SmsType.ByDay:
                    LogType = "SMS à tous les patients d'une journée";
                    break;
                case SmsType.AllPatients:
                    LogType = "SMS à tous les patients";
                    break;
                case SmsType.Summary:
                    LogType = "Récapitulatif par SMS";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Traces are loaded last, after the log, its label and the appointment flag are
            // already set.
            Traces = await smsLogsRepository.SmsLogItems(id);
        }
    }
}
