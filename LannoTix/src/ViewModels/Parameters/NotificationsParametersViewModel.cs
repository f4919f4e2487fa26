/*
 * Presents each push-notification type as a bool for binding, all backed by one integer bitmask in
 * UserSettings.Current. Each getter tests its flag with a bitwise AND. Each setter returns early
 * when nothing changes; otherwise SetFlagsFromBool sets or clears just that bit and saves the
 * settings, and then PropertyChanged is raised. Send is separate from the flags: it calls
 * PushTokenService.SendPushToken while IsBusy is held true, and it does not touch the mask.
 */
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.RestClients;
using Mobile.Core.RestClients.Mobile.Models;
using Mobile.Core.Services;
using Mobile.Core.ViewModels;
using Mobile.Forms.Core;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Parameters
{
    public class NotificationsParametersViewModel : PageViewModelBase
    {
        /// <summary>
        /// Holds the PushNotificationType mask. It is read on every getter, so no flag value is
        /// cached in this class.
        /// </summary>
        private readonly UserSettings _userSettings;

        public NotificationsParametersViewModel()
        {
            // Taken once at construction. Every later read and write goes back to this same
            // object.
            _userSettings = UserSettings.Current;
        }

        /// <summary>
        /// IsBusy is cleared in finally, so a failed send still ends the busy state. The exception
        /// itself is not caught and reaches the caller.
        /// </summary>
        public async Task Send()
        {
            try
            {
                IsBusy = true;
                // Awaited so that IsBusy stays true for the whole call.
                await PushTokenService.SendPushToken();
            }
            finally
            {
                IsBusy = false;
            }
        }
      
        public bool NewOnlineAppointment
        {
            // True when the NewOnlineAppointment bit is set in the mask, whatever the other bits
            // are.
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.NewOnlineAppointment) != 0;
            set
            {
                // The early return avoids a needless Save and PropertyChanged when the value is
                // unchanged.
                if (NewOnlineAppointment == value)
                    return;

              
                SetFlagsFromBool(value, PushNotificationType.NewOnlineAppointment);
                RaisePropertyChanged(nameof(NewOnlineAppointment));
            }
        }
        public bool AppointmentCancelled
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.AppointmentCancelled) != 0;
            set
            {
                if (AppointmentCancelled == value)
                    return;

              
                SetFlagsFromBool(value, PushNotificationType.AppointmentCancelled);
                RaisePropertyChanged(nameof(AppointmentCancelled));
            }
        }

        public bool AppointmentRefused
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.AppointmentRefused) != 0;
            set
            {
                if (AppointmentRefused == value)
                    return;

                SetFlagsFromBool(value, LannoTix.Models.Enums.PushNotificationType.AppointmentRefused);
                RaisePropertyChanged(nameof(AppointmentRefused));
            }
        }

        public bool AppointmentAccepted
        {
            // Follows the same pattern as the other flags. Setters call SetFlagsFromBool instead
            // of editing the mask directly, so the bit change and the save stay in one place.
            get => (_userSettings.PushNotificationType & (int) LannoTix.Models.Enums.PushNotificationType.AppointmentAccepted) != 0;
            set
            {
                if (AppointmentAccepted == value)
                    return;

                SetFlagsFromBool(value, LannoTix.Models.Enums.PushNotificationType.AppointmentAccepted);
                RaisePropertyChanged(nameof(AppointmentAccepted));
            }
        }
        public bool AppointmentToBeConfirmedFromAgenda
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.AppointmentToBeConfirmedFromAgenda) != 0;
            set
            {
                if (AppointmentToBeConfirmedFromAgenda == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.AppointmentToBeConfirmedFromAgenda);
                RaisePropertyChanged(nameof(AppointmentToBeConfirmedFromAgenda));
            }
        }
        public bool AppointmentCancelledFromAgenda
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.AppointmentCancelledFromAgenda) != 0;
            set
            {
                if (AppointmentCancelledFromAgenda == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.AppointmentCancelledFromAgenda);
                RaisePropertyChanged(nameof(AppointmentCancelledFromAgenda));
            }
        }

        public bool NewSmsMessage
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.NewSmsMessage) != 0;
            set
            {
                if (NewSmsMessage == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.NewSmsMessage);
                RaisePropertyChanged(nameof(NewSmsMessage));
            }
        }

        public bool NewOnlinePatient
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.NewOnlinePatient) != 0;
            set
            {
                if (NewOnlinePatient == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.NewOnlinePatient);
                RaisePropertyChanged(nameof(NewOnlinePatient));
            }
        }
        public bool NewPatientOnQueue
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.NewPatientOnQueue) != 0;
            set
            {
                if (NewPatientOnQueue == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.NewPatientOnQueue);
                RaisePropertyChanged(nameof(NewPatientOnQueue));
            }
        }

        public bool NewDocument
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.NewDocument) != 0;
            set
            {
                if (NewDocument == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.NewDocument);
                RaisePropertyChanged(nameof(NewDocument));
            }
        }

        public bool SmsAppNotSent
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.SmsAppNotSent) != 0;
            set
            {
                if (SmsAppNotSent == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.SmsAppNotSent);
                RaisePropertyChanged(nameof(SmsAppNotSent));
            }
        }

        /// <summary>
        /// The property name differs from its flag: it reads and writes PatientInWaitingRoom.
        /// </summary>
        public bool WaitingRoom
        {
            get => (_userSettings.PushNotificationType & (int)LannoTix.Models.Enums.PushNotificationType.PatientInWaitingRoom) != 0;
            set
            {
                if (WaitingRoom == value)
                    return;

                SetFlagsFromBool(value, PushNotificationType.PatientInWaitingRoom);
                RaisePropertyChanged(nameof(WaitingRoom));
            }
        }

        /// <summary>
        /// Changes only the bits of the given type and keeps all others. The enum is cast to int,
        /// so a member covering several bits would set or clear all of them together.
        /// </summary>
        private void SetFlagsFromBool(bool value, LannoTix.Models.Enums.PushNotificationType pushNotificationType)
        {
            
            if (value)
            {
                // OR sets the bit: mask 0b0001 with flag 0b0100 becomes 0b0101. Setting a bit that
                // is already set changes nothing.
                _userSettings.PushNotificationType |= (int) pushNotificationType;
            }
            else
            {
                // AND with the complement clears the bit: 0b0101 with flag 0b0100 becomes 0b0001.
                _userSettings.PushNotificationType &= ~(int) pushNotificationType;
            }
            // Saved on every toggle, so each change is persisted immediately.
            _userSettings.Save();
        }

    }
}
