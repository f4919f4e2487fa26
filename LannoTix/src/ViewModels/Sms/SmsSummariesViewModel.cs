/*
 * Fetches one summary row per patient from the appointment web service for a chosen date,
 * physician and criterion, then sends a typed message by SMS to the selected patients. Refresh
 * loads the rows, updates the physician picker from the response and marks rows that already got a
 * summary, using the local SMS logs. SendAll stores one bulk log entry and then calls SendSms for
 * each recipient with a pause between messages, and SendSms logs every message on its own. The
 * chosen criterion, physician and message text are written to UserSettings as they change, so a
 * new instance starts from them.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Services;
using LannoTix.ViewModels.Appointments;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Xamarin.Forms;
#endregion

namespace LannoTix.ViewModels.Sms
{
    public class SmsSummariesViewModel : SmsSelectionViewModel<PatientAppointmentSummary>
    {
        private PickerItem<AppointmentSummaryCriteria> _selectedCriteria;
        private PickerItem<string> _selectedPhysician;
        private List<PickerItem<AppointmentSummaryCriteria>> _criteria;
        private bool _showDates;

        public List<PickerItem<AppointmentSummaryCriteria>> Criteria
        {
            get => _criteria;
            set
            {
                if (Equals(Criteria, value))
                    return;
                _criteria = value;
                RaisePropertyChanged(nameof(Criteria));
            }
        }

        public PickerItem<AppointmentSummaryCriteria> SelectedCriteria
        {
            get => _selectedCriteria;
            set
            {
                if (Equals(SelectedCriteria, value))
                    return;
                _selectedCriteria = value;
                // Dates are hidden only for the Last criterion. A null selection keeps them shown
                // and does not overwrite the saved criterion.
                ShowDates = value == null || value.Key != AppointmentSummaryCriteria.Last;
                if(value != null)
                {
                    UserSettings.AppointmentSummaryCriteria = value.Key;
                    UserSettings.Save();
                }
                RaisePropertyChanged(nameof(SelectedCriteria));
            }
        }

        public PickerItem<string> SelectedPhysician
        {
            get => _selectedPhysician;
            set
            {
                if (Equals(SelectedPhysician, value))
                    return;
                _selectedPhysician = value;
                if(value != null)
                {
                    UserSettings.AppointmentSummaryPhysician = value.Key;
                    UserSettings.Save();
                }
                RaisePropertyChanged(nameof(SelectedPhysician));
            }
        }

        public bool ShowDates
        {
            get => _showDates;
            set 
            {
                if (_showDates == value)
                    return;
                _showDates = value;
                RaisePropertyChanged(nameof(ShowDates));
            }
        }

        /// <summary>
        /// It holds one permit, so a second SendAll waits until the running one finishes instead of
        /// interleaving messages.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public SmsSummariesViewModel()
        {
            // Fills the picker from the cached office physicians first. Physicians is still null
            // at this point, so SetPhyscians assigns it without writing settings.
            var physicians = UserSettings.OfficePhysicians;
            SetPhyscians(physicians?.Physicians);
            Criteria = new List<PickerItem<AppointmentSummaryCriteria>>
            {
                new PickerItem<AppointmentSummaryCriteria>(AppointmentSummaryCriteria.Last, "Derniers patients mis à jour"),
                new PickerItem<AppointmentSummaryCriteria>(AppointmentSummaryCriteria.BookedThatDay, "Patient mis à jour ce jour"),
                new PickerItem<AppointmentSummaryCriteria>(AppointmentSummaryCriteria.StartThatDay, "Patient avec un rdv ce jour")
            };
            // Criteria must be filled before this line. The saved criterion is restored when it is
            // in the list, otherwise the first entry is used. Assigning it also saves it back to
            // UserSettings.
            SelectedCriteria = Criteria.FirstOrDefault(x => x.Key == UserSettings.AppointmentSummaryCriteria) ?? Criteria.FirstOrDefault();
            RefreshCommand = new Command(async () => { await Refresh(true); });
        }

        /// <summary>
        /// Keeps only physicians with reader access and adds the office entry keyed "-1"; with null
        /// input it uses a null-key entry plus the office entry. A replacement list is stored and
        /// saved to settings only when its keys differ from the current ones. The selection then
        /// moves to the saved physician key, or to the first entry.
        /// </summary>
        private void SetPhyscians(IEnumerable<OfficePhysician> physicians)
        {
            List<PickerItem<string>> pickers;
            if (physicians == null)
                pickers = new List<PickerItem<string>>
                {
                    new PickerItem<string>(null, "Praticien courant"),
                    new PickerItem<string>("-1", "Cabinet")
                };
            else
            {
                pickers = physicians.Where(x=>x.HasReaderAccess).Select(x => new PickerItem<string>(x.Id, x.Name)).ToList();
                pickers.Add(new PickerItem<string>("-1", "Cabinet"));
            }

            if (Physicians == null)
                Physicians = pickers;
            else
            {
                var keys = Physicians.Select(x => x.Key).ToList();
                var newKeys = pickers.Select(x => x.Key).ToList();
                // Matching keys mean nothing changed, so the method returns before it touches the
                // settings or the selection.
                if (keys.HasSameElements(newKeys))
                    return;
                // This branch can only run after Physicians was already set; physicians may still
                // be null here.
                UserSettings.OfficePhysicians = new OfficePhysicians
                {
                    Physicians = physicians?.Where(x=>x.HasReaderAccess).ToList(),
                    Current = UserSettings.OfficePhysicians?.Current
                };
                UserSettings.Save();
                Physicians = pickers;
            }

            // A saved key of "-1" selects the office entry, and an unknown key falls back to the
            // first entry.
            var currentPhysician = Physicians.FirstOrDefault(x => x.Key == UserSettings.AppointmentSummaryPhysician) ?? Physicians.FirstOrDefault();

            if (SelectedPhysician == null)
                SelectedPhysician = currentPhysician;
            else
            {
                if (currentPhysician?.Key == SelectedPhysician?.Key)
                    return;
                SelectedPhysician = currentPhysician;
            }
        }

        /// <summary>
        /// There is no backing field. The message lives in UserSettings and is saved on every
        /// change.
        /// </summary>
        public string Text
        {
            get => UserSettings.LastMessageSmsSummary;
            set
            {
                if (string.Equals(Text, value))
                    return;
                UserSettings.LastMessageSmsSummary = value;
                UserSettings.Save();
                RaisePropertyChanged(nameof(Text));
            }
        }
        public async Task Initialize()
        {
            // Set here so the refresh indicator shows before the background work starts. Refresh
            // clears it on every path.
            IsRefreshing = true;
            await Refresh(false);
        }

        private async Task Refresh(bool force)
        {
            await Task.Run(async () =>
            {
                if (!IsConnected)
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez vous connecter à internet.", false);
                    Items = null;
                    IsRefreshing = false;
                    return;
                }
                try
                {
                    var appointmentWebService = MobileUnity.Resolve<IAppointmentWebService>();
                    // A null physician key is passed on as is, and a missing criterion falls back
                    // to BookedThatDay.
                    var result = await appointmentWebService.SmsSummary(Date, SelectedPhysician?.Key,
                        SelectedCriteria?.Key ?? AppointmentSummaryCriteria.BookedThatDay);
                    // On failure the previous Items are kept, and the finally block still stops
                    // the refresh indicator.
                    if (!appointmentWebService.IsSuccess)
                        return;
                    var summaries = result.Summaries.Select(x => new SelectionViewModel<PatientAppointmentSummary>(x)).ToList();
                    summaries.ForEach(x=>x.SetPhoneNumber(x.Info.Patient.PhoneNumbers));
                    SetPhyscians(result.Physicians);
                    var patientIds = summaries.Select(x => x.Info.PatientId).ToArray();
                    // Fetches only Summary-type logs for the returned patients, then matches them
                    // to rows by PatientId.
                    var logItems = await SmsLogRepository.SmsLogItems(patientIds, SmsType.Summary);
                    ConsolidateSentDate(summaries, (x, item) => x.PatientId == item.Info.PatientId, logItems);
                    Items = summaries;
                }
                finally
                {
                    IsRefreshing = false;
                }
            });
        }

        public async Task SendAll()
        {
            // Permission is asked before the semaphore is taken. A refusal returns without
            // touching FeedBack or IsRunning.
            if (!await LannoTix.Services.SmsService.AskPermissions()) return;
            FeedBack = string.Empty;
            await _semaphore.WaitAsync();
            try
            {
                IsRunning = true;
                // These early returns still go through finally, which resets IsRunning and
                // releases the semaphore.
                if (!SmsService.CanSendSms())
                {
                    MessageBox.SetMessage(MessageType.Error, "Cet appareil ne semble pas pouvoir envoyer de SMS.", false);
                    return;
                }

                if (string.IsNullOrEmpty(Text))
                {
                    MessageBox.SetMessage(MessageType.Warning, "Veuillez saisir un message à envoyer.", false);
                    return;
                }

                FeedBack = "Envoi en cours";

                // Only selected rows with a phone number are sent to. With no Items the run still
                // stores a bulk entry for zero messages.
                var patients = Items?.Where(x => x.IsSelected && x.HasPhone).ToList() ?? new List<SelectionViewModel<PatientAppointmentSummary>>();
                // The key "-1" marks the office choice, for which no physician name or id is
                // recorded.
                var isForOffice = SelectedPhysician?.Key == "-1";
                var physicianName = isForOffice ? null : SelectedPhysician?.DisplayValue;

                // AppointmentCount and SmsSent are both set to the recipient count before any
                // message goes out. The entry is stored before sending and is passed to every
                // SendSms call.
                var logItem = new SmsBulkLog
                {
                    AppointmentCount = patients.Count,
                    SmsSent = patients.Count,
                    Date = DateTime.Now.ToUnspecified(),
                    IsForOffice = isForOffice,
                    Type = SmsType.Summary,
                    CalendarDate = Date,
                    IsManual = true,
                    PhysicianName = physicianName,
                    PhysicianId = isForOffice ? null : SelectedPhysician?.Key,
                    Text = Text
                };
                await SmsLogRepository.Add(logItem);

                // DelayBetweenSms is in seconds: 3 gives 3000 ms, 0 gives no pause, and a negative
                // value falls back to 1000 ms.
                var delay = UserSettings.DelayBetweenSms >= 0 ? UserSettings.DelayBetweenSms * 1000 : 1000;
                for (var index = 0; index < patients.Count; index++)
                {
                    var selectionViewModel = patients[index];
                    await SendSms(selectionViewModel, physicianName, logItem);
                    FeedBack = $"Envoi en cours : {index + 1}/{patients.Count}\nNe quittez pas l'application.";
                    // Pauses only between messages, so four recipients give three waits.
                    if (index < patients.Count - 1)
                        await Task.Delay(delay);
                }
                FeedBack = "Messages envoyés";
                // The one-second delay runs alongside SmsTraceService.Send, so a run lasts at
                // least a second after its last message before IsRunning turns false.
                var delayTask = Task.Delay(1000);
                await SmsTraceService.Send(logItem);
                await delayTask;
            }
            finally
            {
                IsRunning = false;
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Builds the message from the patient's appointments and the current Text, passes it to
        /// the device SMS service, marks the row sent at the current time and stores a Summary log
        /// item. The bulk log stays null when this is called without one.
        /// </summary>
        public async Task SendSms(SelectionViewModel<PatientAppointmentSummary> selectionViewModel, string physicianName, SmsBulkLog smsBulkLog = null)
        {
            var phone = selectionViewModel.ReminderPhone.ToPhone();
            var text = LannoTix.Services.SmsService.FormatSmsText(selectionViewModel.Info.Appointments, Text);
            SmsService.SendSms(phone, text);
            selectionViewModel.IsSent = true;
            selectionViewModel.SentDate = DateTime.Now;

            var smsLogItem = new SmsLogItem(DateTime.Now, smsBulkLog, selectionViewModel.Info.PatientId, phone,
                physicianName)
            {
                SmsType = SmsType.Summary,
                IsSuccess = true
            };

            await SmsLogRepository.Add(smsLogItem);
        }
    }
}
