/*
 * Lists one day's appointments for a chosen physician, lets the user tick some, and texts each
 * ticked appointment a message formatted from Text. Initialize sets the SMS type, which decides
 * the title, the starting text and where edits to Text are saved. It then loads the physicians and
 * appointments off the UI thread. Appointment loading merges the local SMS log for that day, so
 * appointments already messaged show their sent date. SendAll runs under a one-slot semaphore,
 * records one SmsBulkLog, and sends through SendSms. SendSms marks each appointment as sent and
 * adds a per-appointment log item. After the loop, SendAll forwards the bulk log to
 * SmsTraceService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Extensions;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using LannoTix.Services;
using LannoTix.ViewModels.Appointments;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Sms {
    public class SmsByDayViewModel : SmsSelectionViewModel<Appointment> {
        /// <summary>
        /// Allows only one SendAll at a time; a second call waits until the first releases it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        private SmsType _type;
        private string _text;
        private PickerItem<string> _selectedPhysician;
        private string _title;
        private bool _includeCancelledAppointments;

        public SmsByDayViewModel() {
            // A placeholder entry with a null key, so the picker has an item before the office
            // list loads. It is replaced on the first load because its key cannot match the loaded
            // ones.
            Physicians = new List<PickerItem<string>> {new PickerItem<string>(null, "Praticien courant")};
            RefreshCommand = new Command(async () => { await Refresh(true); });
            IncludeCancelledAppointments = true;
        }

        public PickerItem<string> SelectedPhysician {
            get { return _selectedPhysician; }
            set {
                if (Equals(SelectedPhysician, value)) return;
                _selectedPhysician = value;
                RaisePropertyChanged(nameof(SelectedPhysician));
            }
        }

        public string Title {
            get { return _title; }
            set {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public bool IncludeCancelledAppointments {
            get { return _includeCancelledAppointments; }
            set {
                if (_includeCancelledAppointments == value) return;
                _includeCancelledAppointments = value;
                RaisePropertyChanged(nameof(IncludeCancelledAppointments));
            }
        }

        /// <summary>
        /// Each edit is stored under the setting for the current _type and saved at once. For any
        /// type other than Reminder or ByDay, nothing is stored, but Save still runs.
        /// </summary>
        public string Text {
            get { return _text; }
            set {
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                RaisePropertyChanged(nameof(Text));
                switch (_type) {
                    case SmsType.Reminder:
                        UserSettings.LastMessageSmsReminder = value;
                        break;
                    case SmsType.ByDay:
                        UserSettings.LastMessageSmsByDay = value;
                        break;
                }
                UserSettings.Save();
            }
        }

        /// <summary>
        /// _type is assigned before Text, so the Text setter already writes to the setting that
        /// matches the new type.
        /// </summary>
        public async Task Initialize(SmsType type) {
            _type = type;
            switch (type) {
                case SmsType.Reminder:
                    Title = "Rappel SMS manuel";
                    // For reminders, the text last used wins. When it is null or empty, the
                    // configured custom reminder text is used instead.
                    Text = string.IsNullOrEmpty(UserSettings.LastMessageSmsReminder) ? UserSettings.CustomSmsReminderText : UserSettings.LastMessageSmsReminder;
                    break;

                case SmsType.ByDay:
                    Title = "Sms aux patients d'une journée";
                    Text = UserSettings.LastMessageSmsByDay;
                    break;
            }

            // Set here so the refresh indicator shows at once; Refresh clears it on every path.
            IsRefreshing = true;
            await Refresh(false);
        }


        private async Task Refresh(bool force) {
            // Runs off the UI thread; IsRefreshing is reset on every path, including offline.
            await Task.Run(async () => {
                if (!IsConnected) {
                    MessageBox.SetMessage(MessageType.Error, "Veuillez vous connecter à internet.");
                    Items = null;
                    IsRefreshing = false;
                    return;
                }

                try {
                    await SetPhysicians(force);
                    await GetAppointmentsFomService();
                } finally {
                    IsRefreshing = false;
                }
            });
        }

        /// <summary>
        /// Fetches the office physicians, using the cached copy unless force is set, and rebuilds
        /// the picker only when the loaded list differs from the current one. A null result leaves
        /// the picker and the selection untouched.
        /// </summary>
        private async Task SetPhysicians(bool force) {
            OfficePhysicians physicians = await MobileUnity.Resolve<OfficeRepository>().Get(force);
            if (physicians == null) return;
            // Only physicians with reader access are offered. The key is the physician Id and the
            // label is the Name.
            List<PickerItem<string>> physiciansPicker = physicians.Physicians.Where(x => x.HasReaderAccess).Select(x => new PickerItem<string>(x.Id, x.Name)).ToList();
            // A different count is enough to rebuild. For example, the one-entry placeholder list
            // against three loaded physicians is rebuilt without comparing keys.
            if (Physicians == null || physiciansPicker.Count != Physicians.Count) {
                SetPhysicians(physiciansPicker, physicians);
                return;
            }

            List<string> newPhysicians = physiciansPicker.Select(x => x.Key).ToList();
            List<string> oldPhysicians = Physicians.Select(x => x.Key).ToList();
            // Same count and the same keys: the current list and the user's selection are kept.
            if (newPhysicians.HasSameElements(oldPhysicians)) {
                return;
            }

            SetPhysicians(physiciansPicker, physicians);
        }

        /// <summary>
        /// The selection is cleared before the list is swapped, then set to the entry whose key
        /// equals the office's current physician. If no entry matches, the selection stays null.
        /// </summary>
        private void SetPhysicians(List<PickerItem<string>> physicians, OfficePhysicians officePhysicians) {
            SelectedPhysician = null;
            Physicians = physicians;
            PickerItem<string> selectedPhysician = Physicians.FirstOrDefault(x => x.Key == officePhysicians.Current);
            SelectedPhysician = selectedPhysician;
        }

        public async Task UpdateAppointments() {
            try {
                IsRefreshing = true;
                await GetAppointmentsFomService();
            } finally {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Replaces Items with the appointments for Date and the selected physician. On a service
        /// failure it returns early, so Items keeps its earlier contents.
        /// </summary>
        private async Task GetAppointmentsFomService() {
            IAppointmentWebService appointmentWebService = MobileUnity.Resolve<IAppointmentWebService>();
            // A null key is passed when nothing is selected or the placeholder is selected.
            SmsOffice sms = await appointmentWebService.SmsForOfficeByDay(Date, SelectedPhysician?.Key, IncludeCancelledAppointments);
            if (!appointmentWebService.IsSuccess) {
                return;
            }

            List<Appointment> res = await sms.ToAppointments();
            // Appointments start ticked only when AppConfig.IsSmsApp is true, and are ordered by
            // start time.
            var appointments = res.Select(x => new SelectionViewModel<Appointment>(x) {IsSelected = AppConfig.IsSmsApp}).OrderBy(x=> x.Info.StartDateTime).ToList();

            // Reads log entries from midnight of Date up to midnight of the next day, limited to
            // the current SMS type.
            IEnumerable<SmsLogItem> appHistory = await SmsLogRepository.SmsLogItems(Date.Date, Date.Date.AddDays(1), _type);
            // A log item is matched to an appointment when its AppointmentId equals the
            // appointment's Id, and that match fills in the sent state.
            ConsolidateSentDate(appointments, (x, item) => x.AppointmentId == item.Info.Id, appHistory);
            Items = appointments;

        }

        /// <summary>
        /// Permission is asked before FeedBack is cleared and before the semaphore is taken, so a
        /// refusal leaves the earlier status text visible.
        /// </summary>
        public async Task SendAll() {
            if (!await LannoTix.Services.SmsService.AskPermissions()) {
                return;
            }

            FeedBack = string.Empty;
            await _semaphore.WaitAsync();
            try {
                IsRunning = true;

                if (!SmsService.CanSendSms()) {
                    MessageBox.SetMessage(MessageType.Warning, "Cet appareil ne semble pas pouvoir envoyer de SMS.");
                    return;
                }

                if (string.IsNullOrEmpty(Text)) {
                    MessageBox.SetMessage(MessageType.Error, "Veuillez saisir un message à envoyer.");
                    return;
                }

                if (Items == null) {
                    MessageBox.SetMessage(MessageType.Warning, "Aucun rendez-vous à envoyer.");
                    return;
                }

                FeedBack = "Envoi en cours";

                // Only ticked appointments with a phone are sent to. Both counts in the bulk log
                // use this filtered number.
                List<SelectionViewModel<Appointment>> appointments = Items.Where(x => x.IsSelected && x.Info.HasPhone).ToList();
                var smsBulkLog = new SmsBulkLog {
                    AppointmentCount = appointments.Count,
                    SmsSent = appointments.Count,
                    Date = DateTime.Now.ToUnspecified(),
                    IsForOffice = false,
                    Type = _type,
                    CalendarDate = Date,
                    IsManual = true,
                    PhysicianName = SelectedPhysician?.DisplayValue,
                    PhysicianId = SelectedPhysician?.Key,
                    Text = Text
                };
                await SmsLogRepository.Add(smsBulkLog);

                // Seconds are turned into milliseconds, and negative settings fall back to 1000
                // ms, for example 5 becomes 5000 ms. Unlike the all-patients send, this pause
                // comes after each message, including the last one.
                int delay = UserSettings.DelayBetweenSms >= 0 ? UserSettings.DelayBetweenSms * 1000 : 1000;
                for (int i = 0; i < appointments.Count; i++) {
                    SelectionViewModel<Appointment> app = appointments[i];

                    await SendSms(app, smsBulkLog);

                    FeedBack = $"Envoi en cours : {i + 1}/{appointments.Count}\nNe quittez pas l'application.";
                    await Task.Delay(delay);
                }

                FeedBack = "Messages envoyés";

                // The one-second timer starts before the trace upload, so the two run together and
                // the method ends no sooner than one second after the final status appears.
                Task t  = Task.Delay(1000);

                await SmsTraceService.Send(smsBulkLog);
                await t;
            } finally {
                IsRunning = false;
                _semaphore.Release();
            }
        }


        /// <summary>
        /// Sends one message and records it. It can be called on its own for a single appointment,
        /// in which case smsBulkLog stays null in the log item.
        /// </summary>
        public async Task SendSms(SelectionViewModel<Appointment> selectionViewModel, SmsBulkLog smsBulkLog = null) {
            Appointment appointment = selectionViewModel.Info;
            // Office names are set on the appointment before formatting, because FormatSmsText
            // reads from the appointment.
            appointment.SetOfficeNames();
            string phone = appointment.ReminderPhone.ToPhone();
            string textToSend = LannoTix.Services.SmsService.FormatSmsText(appointment, Text);

            SmsService.SendSms(phone, textToSend);
            // Marked sent and logged with IsSuccess true as soon as SendSms returns. Delivery is
            // not confirmed here.
            selectionViewModel.IsSent = true;
            selectionViewModel.SentDate = DateTime.Now;
            var sms = new SmsLogItem(DateTime.Now, smsBulkLog, appointment, phone) {SmsType = _type, IsSuccess = true};
            await SmsLogRepository.Add(sms);
        }
    }
}
