/*
 * Drives manual SMS reminders: the user picks a day and some filters, sees the matching
 * appointments, and sends reminders in bulk. The option properties have no fields of their own.
 * They read and write UserSettings.Current and save it on each change, so the choices persist.
 * UpdateAppointments asks SmsService for the appointments matching the current options, and
 * Refresh reloads the appointment and patient repositories before doing the same. Send passes the
 * list to SmsService with the text and trigger, reporting progress in BusyMessage and a summary in
 * MessageBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Interfaces.Views;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Services;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Reminders
{
    public class SendRemindersViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        private readonly UserSettings _userSettings;

        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;
                _text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        #region ExcludeHome

        public bool ExcludeHome
        {
            get => _userSettings.ManualExcludeHome;
            set
            {
                // Saves only on a real change but raises PropertyChanged every time, the same
                // pattern the other settings-backed options below follow.
                if (_userSettings.ManualExcludeHome != value)
                {
                    _userSettings.ManualExcludeHome = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        #endregion

        #region IncludeRemindedAppointment

        public bool IncludeRemindedAppointment
        {
            get => _userSettings.ManualSmsIncludeRemindedAppointment;
            set
            {
                if (_userSettings.ManualSmsIncludeRemindedAppointment != value)
                {
                    _userSettings.ManualSmsIncludeRemindedAppointment = value;
                    _userSettings.Save();
                }

                // The explanatory text depends on this option, so it is raised too.
                RaisePropertyChanged(nameof(ExcludeRemindedAppointmentText));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Empty when already-reminded appointments are included; otherwise it is a sentence saying
        /// they were left out.
        /// </summary>
        public string ExcludeRemindedAppointmentText => IncludeRemindedAppointment
            ? ""
            : ". Les rendez-vous déjà rappelés ont été exclus (cf option ci-dessus).";

        #endregion

        #region IncludeToBeConfirmed

        public bool IncludeToBeConfirmed
        {
            get => _userSettings.ManualSmsIncludeToBeConfirmed;
            set
            {
                if (_userSettings.ManualSmsIncludeToBeConfirmed != value)
                {
                    _userSettings.ManualSmsIncludeToBeConfirmed = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        #endregion

        #region SendOfficeReminder

        public bool SendOfficeReminder
        {
            get => _userSettings.ManualSendOfficeReminder;
            set
            {
                if (_userSettings.ManualSendOfficeReminder != value)
                {
                    _userSettings.ManualSendOfficeReminder = value;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        #endregion

        #region SelectedTrigger

        public PickerItem<MobileSmsTrigger> SelectedTrigger
        {
            get
            {
                // The selection is not kept in a field. It is looked up in Trigger by the saved
                // trigger key, and is null when Trigger is empty or no item has that key.
                if (Trigger != null && Trigger.Any())
                    return Trigger.FirstOrDefault(x => x.Key == _userSettings.ManualMobileSmsTrigger);

                return null;
            }
            set
            {
                if (Equals(SelectedTrigger, value))
                    return;
                // A null selection is not saved, so the stored trigger stays as it was.
                if (value != null)
                {
                    _userSettings.ManualMobileSmsTrigger = value.Key;
                    _userSettings.Save();
                }

                RaisePropertyChanged();
            }
        }

        public List<PickerItem<MobileSmsTrigger>> Trigger { get; }

        #endregion

        #region Appointments

        private IList<Appointment> _appointments;

        public IList<Appointment> Appointments
        {
            get => _appointments;
            set
            {
                if (Equals(Appointments, value))
                    return;
                _appointments = value;
                // Count and Date are derived from the list, so they are raised along with it.
                RaisePropertyChanged(nameof(AppointmentsCount));
                RaisePropertyChanged(nameof(Date));
                RaisePropertyChanged();
            }
        }

        public int AppointmentsCount => Appointments?.Count() ?? 0;

        /// <summary>
        /// Uses only the first appointment, with a leading space in the format. In a French culture
        /// the result looks like " le lundi 3 mars". It is null when there are no appointments.
        /// </summary>
        public string Date => Appointments?.FirstOrDefault()?.StartDateTime.ToString(" le dddd d MMMM");

        #endregion

        public SendRemindersViewModel()
        {
            _userSettings = UserSettings.Current;
            // Trigger must be filled before SelectedTrigger is used, because its getter searches
            // this list.
            Trigger = new List<PickerItem<MobileSmsTrigger>>
            {
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.Today, "Aujourd'hui"),
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchTheDayBeforeAt19, "Demain"),
                new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchThe2DaysBeforeAt19, "Dans 2 jours"),
            };
            Text = _userSettings.GetReminderSmsText(null);
            SelectedTrigger = Trigger.FirstOrDefault(x => x.Key == _userSettings.ManualMobileSmsTrigger);
        }

        public async Task Initialize()
        {
            // Fills the list once straight away. Refresh then reloads both repositories and
            // recomputes the list if either reload succeeded.
            await UpdateAppointments();
            await Refresh();
        }

        public async Task UpdateAppointments()
        {
            // Runs on a thread-pool thread. Office reminders need a connection, so when offline
            // the list is cleared instead of computed. IsRefreshing brackets the query and is
            // reset even if the query throws.
            await Task.Run(async () =>
            {
                if (SendOfficeReminder && !CrossConnectivity.Current.IsConnected)
                {
                    MessageBox.SetMessage(MessageType.Load, "Pour envoyer les rappels SMS du cabinet, vous devez être connecté à internet.", false);
                    Appointments = null;
                    return;
                }

                try
                {
                    IsRefreshing = true;
                    Appointments = await SmsService.AppointmentsToRemind(SelectedTrigger.Key, IncludeRemindedAppointment, IncludeToBeConfirmed, SendOfficeReminder, ExcludeHome);
                }
                finally
                {
                    IsRefreshing = false;
                }
            });
        }

        public async Task Send()
        {
            if (SendOfficeReminder && !CrossConnectivity.Current.IsConnected)
            {
                MessageBox.SetMessage(MessageType.Load, "Pour envoyer les rappels SMS du cabinet, vous devez être connecté à internet.", false);
                return;
            }

            if (Appointments == null)
            {
                MessageBox.SetMessage(MessageType.Load, "Pas de rendez-vous trouvé.", false);
                return;
            }

            // Stops without any message if AskPermissions returns false.
            if (!await SmsService.AskPermissions())
                return;

            try
            {
                BusyMessage = null;
                IsBusy = true;
                // The progress handler is attached only for this send and detached in finally, so
                // repeated sends do not stack handlers on SmsSentProgress.
                SmsService.SmsSentProgress += SmsServiceOnSmsSentProgress;
                var result = await SmsService.SendBulkSmsReminder(Appointments, SendOfficeReminder, true, SelectedTrigger.Key, Text);
                var message = string.Empty;
                // Builds the summary from the sent count. A count of 0 gives "Aucun SMS envoyé"
                // plus the service message if there is one, 1 gives the singular form, and 3 gives
                // "3 SMS envoyés.". A negative count leaves the message empty.
                switch (result.SmsSent)
                {
                    case 0:
                        message = string.IsNullOrEmpty(result.Message) ? "Aucun SMS envoyé" :
                            "Aucun SMS envoyé : " + result.Message;
                        break;
                    case 1:
                        message = "Un SMS envoyé.";
                        break;
                    default:
                        if (result.SmsSent > 1)
                            message = $"{result.SmsSent} SMS envoyés.";
                        break;
                }

                // On error, the service message is appended on a new line. Otherwise a zero count
                // is shown with the Load type and a positive count with the Information type.
                if (result.HasError)
                    MessageBox.SetMessage(MessageType.Error, message + " \n" + result.Message, false);
                else
                    MessageBox.SetMessage(result.SmsSent == 0 ? MessageType.Load : MessageType.Information, message, false);
            }
            finally
            {
                SmsService.SmsSentProgress -= SmsServiceOnSmsSentProgress;
                IsBusy = false;
            }
        }

        private void SmsServiceOnSmsSentProgress(object sender, string e)
        {
            // Sets BusyMessage on the main thread through Device.BeginInvokeOnMainThread,
            // whichever thread raised the progress event.
            Device.BeginInvokeOnMainThread(() => { BusyMessage = e; });
        }

        public async Task Refresh()
        {
            try
            {
                // Both repositories refresh at the same time. The list is recomputed when at least
                // one refresh succeeded, and the progress bar is hidden in finally, even on
                // failure or exception.
                var appointmentsTask = MobileUnity.Resolve<AppointmentRepository>().Refresh();
                var patientsTask = MobileUnity.Resolve<PatientRepository>().Refresh();
                await Task.WhenAll(appointmentsTask, patientsTask);
                if (appointmentsTask.Result.IsSuccess || patientsTask.Result.IsSuccess)
                    await UpdateAppointments();
            }
            finally
            {
                ShowProgressBar(false);
            }
        }
    }
}
