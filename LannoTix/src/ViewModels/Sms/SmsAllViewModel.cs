/*
 * Holds the filter settings for an SMS sent to every patient, shows how many patients match and
 * how many have a mobile number, and sends one message to each matching patient. RefreshStats asks
 * IPatientsSmsService.GetSummary for the counts, and Send asks GetFull for the patient list, both
 * with the same four filter values. Both methods wait on one shared semaphore, so a refresh and a
 * send never overlap. Both raise IsRunning while they hold it. Send records one SmsBulkLog before
 * it starts. It then walks the patients with a configurable pause and reports progress through
 * FeedBack.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Services;

namespace LannoTix.ViewModels.Sms
{
    public class SmsAllViewModel : PageViewModelBase
    {
        /// <summary>
        /// Single-slot gate shared by RefreshStats and Send, so a stats refresh queues behind a
        /// send that is still running and does not run alongside it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        private int _patientCount;
        private int _patientWithMobile;
        private bool _includeOffice;
        private bool _onlyWithComingAppointment;
        private DateTime? _start;
        private DateTime? _end;
        private string _feedBack;
        private string _message = "Bonjour, c'est votre kiné";
        private bool _isRunning;

        public int PatientCount {
            get { return _patientCount; }
            set {
                if (_patientCount == value) return;
                _patientCount = value;
                RaisePropertyChanged(nameof(PatientCount));
            }
        }

        public int PatientWithMobile {
            get { return _patientWithMobile; }
            set {
                if (_patientWithMobile == value) return;
                _patientWithMobile = value;
                RaisePropertyChanged(nameof(PatientWithMobile));
            }
        }

        public bool IncludeOffice {
            get { return _includeOffice; }
            set {
                if (_includeOffice == value) return;
                _includeOffice = value;
                RaisePropertyChanged(nameof(IncludeOffice));
            }
        }

        public bool OnlyWithComingAppointment {
            get { return _onlyWithComingAppointment; }
            set {
                if (_onlyWithComingAppointment == value) return;
                _onlyWithComingAppointment = value;
                RaisePropertyChanged(nameof(OnlyWithComingAppointment));
            }
        }

        public  DateTime? Start {
            get { return _start; }
            set {
                // The static Equals boxes both nullable values, so two nulls count as equal and so
                // do two DateTimes with the same value; no change event is raised in those cases.
                if (Equals(Start, value)) return;
                _start = value;
                RaisePropertyChanged(nameof(Start));
            }
        }

        public DateTime? End {
            get { return _end; }
            set {
                if (Equals(End, value)) return;
                _end = value;
                RaisePropertyChanged(nameof(End));
            }
        }

        public string FeedBack {
            get { return _feedBack; }
            set {
                if (string.Equals(_feedBack, value, StringComparison.Ordinal)) return;
                _feedBack = value;
                RaisePropertyChanged(nameof(FeedBack));
            }
        }

        public string Message {
            get { return _message; }
            set {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public bool IsRunning {
            get { return _isRunning; }
            set {
                if (_isRunning == value) return;
                _isRunning = value;
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        /// <summary>
        /// Updates PatientCount and PatientWithMobile from the server summary for the current
        /// filters. When the service reports a failure, it hands the service to MessageBox and
        /// leaves the previous counts in place.
        /// </summary>
        public async Task RefreshStats() {
            // Cleared before the connectivity check, so going offline still wipes any leftover
            // send status.
            FeedBack = string.Empty;
            if (!IsConnected) {
                return;
            }

            await _semaphore.WaitAsync();

            try {
                IsRunning = true;
                IPatientsSmsService service = MobileUnity.Resolve<IPatientsSmsService>();
                PatientsSmsModel res = await service.GetSummary(IncludeOffice, OnlyWithComingAppointment, Start, End);
                if (service.IsSuccess) {
                    PatientCount = res.PatientsCount;
                    PatientWithMobile = res.PatientsWithMobile;
                } else {
                    MessageBox.SetMessage(service);
                }

            } finally {
                IsRunning = false;
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns true only after every patient has been processed and the final pause has ended.
        /// It returns false when offline, when permission is refused, when the device cannot send,
        /// when Message is empty, or when fetching the patients fails.
        /// </summary>
        public async Task<bool> Send() {
            if (!IsConnected) {
                return false;
            }

            // Permission is requested before the semaphore is taken, so the prompt does not block
            // a queued RefreshStats.
            if (!await SmsService.AskPermissions()) {
                return false;
            }

            await _semaphore.WaitAsync();

            try {
                IsRunning = true;
                var smsService = MobileUnity.Resolve<IDeviceSmsService>();

                if (!smsService.CanSendSms()) {
                    MessageBox.SetMessage(MessageType.Warning, "Cet appareil ne semble pas pouvoir envoyer de SMS.");
                    return false;
                }

                if (string.IsNullOrEmpty(Message)) {
                    MessageBox.SetMessage(MessageType.Error, "Veuillez saisir un message à envoyer.");
                    return false;
                }

                FeedBack = "Récupération des informations";

                IPatientsSmsService service = MobileUnity.Resolve<IPatientsSmsService>();
                var patients = await service.GetFull(IncludeOffice, OnlyWithComingAppointment, Start, End);
                if (!service.IsSuccess) {
                    MessageBox.SetMessage(service);
                    return false;
                }

                // Materialised once so that Length and indexing use the same snapshot.
                var phones = patients.ToArray();
                int count = phones.Length;
                // The log is written before any SMS goes out, and SmsSent holds the number of
                // patients fetched. Patients skipped later for having no mobile number are still
                // counted in it.
                var smsBulkLog = new SmsBulkLog {
                    SmsSent = count,
                    Date = DateTime.Now.ToUnspecified(),
                    IsForOffice = IncludeOffice,
                    Type = SmsType.AllPatients,
                    IsManual = true,
                    Text = Message
                };
                await MobileUnity.Resolve<SmsLogsRepository>().Add(smsBulkLog);

                FeedBack = "Envoi en cours";
                // DelayBetweenSms is in seconds, so 3 gives 3000 ms and 0 gives no pause. A
                // negative setting falls back to 1000 ms.
                int delay = UserSettings.Current.DelayBetweenSms >= 0 ? UserSettings.Current.DelayBetweenSms * 1000 : 1000;
                for (int i=0; i < count; i++) {
                    // The pause comes before each patient, including patients who are then
                    // skipped. With 10 patients and a 2 s setting, the loop waits at least 20 s.
                    await Task.Delay(delay);
                    // Takes the first non-null number that is either typed Mobile or recognised as
                    // a mobile by IsMobilePhone. Numbers of any other type are ignored.
                    PhoneNumber phone = phones[i].PhoneNumbers.FirstOrDefault(x => x != null && (x.PhoneNumberType == PhoneNumberType.Mobile || x.Phone.IsMobilePhone()));

                    if (string.IsNullOrEmpty(phone?.Phone)) {
                        continue;
                    }

                    smsService.SendSms(phone.Phone.ToPhone(), Message);
                    // Progress counts patients walked rather than messages sent, so a skipped
                    // patient does not update the text, and the next update jumps past it.
                    FeedBack = $"Envoi en cours : {i + 1}/{count}\nNe quittez pas l'application.";
                }

                FeedBack = "Messages envoyés";

                // IsRunning stays true and the semaphore stays held for these 5 seconds, which
                // keeps "Messages envoyés" on screen before the caller continues.
                await Task.Delay(5000);
                return true;
            } finally {
                IsRunning = false;
                _semaphore.Release();
            }
        }
    }
}
