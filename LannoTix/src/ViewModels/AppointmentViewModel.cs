/*
 * Backs an appointment detail page: it loads one appointment by id, its motives and booked assets,
 * the patient's other appointments, the physician–patient relation and the appointment's
 * notifications. Initialize reads everything from the repositories first. Unless asked for cache
 * only, it then runs RefreshAsync, which refreshes notifications and the appointment from the
 * server in parallel, and the patient data afterwards when a patient id is known. Refresh results
 * are applied on the main thread through App.InvokeOnMainThread. Confirm, Reset and DeleteSlot
 * pass an EditRdvModel built from the current appointment to the appointment web service, and
 * Confirm and Reset reload the page data after a successful call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.Views;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;

namespace LannoTix.ViewModels
{
    public class AppointmentViewModel : PageViewModelBase, IHaveRelation, IHaveRefreshCommand
    {
        #region Props

        /// <summary>
        /// Signature of RelationUpdated, whose handlers receive this view model each time Relation
        /// changes.
        /// </summary>
        public delegate void RelationUpdatedHandler(AppointmentViewModel vm);

        private readonly int _appointmentId;

        private PhysicianPatientRelation _relation;

        private Appointment _appointment;

        private List<Appointment> _appointments;

        private List<ColorLabelViewModel> _motives;

        private List<ColorLabelViewModel> _assets;

        /// <summary>
        /// Zero means no patient, and every patient-specific load is skipped unless this is
        /// positive.
        /// </summary>
        private int _patientId;

        private IEnumerable<NotificationModel> _notifications;

        private bool _hidePrivateAppointment;

        public event RelationUpdatedHandler RelationUpdated;

        /// <summary>
        /// Lets only one RefreshAsync body run at a time, including callers that pass the
        /// IsRefreshing check together.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);

        private readonly AppointmentRepository _appointmentRepository =
            Mobile.Core.Helpers.MobileUnity.Resolve<AppointmentRepository>();

        private readonly PatientRepository _patientRepository = Mobile.Core.Helpers.MobileUnity.Resolve<PatientRepository>();

        private readonly NotificationRepository _notificationRepository =
            Mobile.Core.Helpers.MobileUnity.Resolve<NotificationRepository>();

        private readonly MotiveRepository _motiveRepository =
            Mobile.Core.Helpers.MobileUnity.Resolve<MotiveRepository>();

        private readonly AssetRepository _assetRepository =
            Mobile.Core.Helpers.MobileUnity.Resolve<AssetRepository>();

        #endregion

        #region Life

        public AppointmentViewModel()
        {
        }

        /// <summary>
        /// The patient id given here is overwritten from the loaded appointment's PatientId once
        /// the appointment is found.
        /// </summary>
        public AppointmentViewModel(int appointmentId, int patientId)
        {
            PatientId = patientId;
            _appointmentId = appointmentId;
        }

        public async Task Initialize(bool onlyFromCache)
        {
            await Task.Run(async () => { await InitializeAsync(onlyFromCache); });
        }

        /// <summary>
        /// IsBusy stays true across both the cache read and any server refresh, and the finally
        /// block clears it even if either step throws.
        /// </summary>
        private async Task InitializeAsync(bool onlyFromCache)
        {
            try
            {
                IsBusy = true;
                await GetDataFromCache(_appointmentId);

                if (onlyFromCache)
                    return;

                await RefreshAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reads through the repositories without calling their Refresh methods. If the appointment
        /// is missing, it returns before loading motives, patient data or notifications. Otherwise
        /// PatientId is taken from the appointment, and upcoming appointments and the relation are
        /// loaded only for a positive id.
        /// </summary>
        private async Task<AppointmentViewModel> GetDataFromCache(int appointmentId)
        {
            Appointment = await GetAppointmentAndFill(appointmentId);
            if (Appointment == null)
                return this;

            await SetMotivesAndAssets(Appointment);

            PatientId = Appointment.PatientId ?? 0;
            if (PatientId > 0)
            {
                Appointments = await _appointmentRepository.AllToComeForPatient(PatientId);

                Relation = await _patientRepository.One(PatientId);
            }

            Notifications = await _notificationRepository.AllForAppointment(_appointmentId);
            return this;
        }

        private async Task SetMotivesAndAssets(Appointment appointment)
        {
            // A null Motives collection yields a null list; null entries are dropped and the rest
            // are sorted by label text.
            Motives = appointment.Motives?.Where(x => x != null).Select(x => new ColorLabelViewModel(x.Motive))
                .OrderBy(x => x.Text).ToList();
            Assets = await AppointmentHelper.GetAssetsBookingForAppointment(appointment);
        }

        private async Task<Appointment> GetAppointmentAndFill(int appointmentId)
        {
            var appointment = await _appointmentRepository.One(appointmentId);
            if (appointment == null)
                return null;

            var set = UserSettings.Current;
            // A private appointment of another office physician is hidden when office sync is on
            // and that physician is either absent from the office list or lacks
            // HasAccessToPrivateAppointment. A null result from the ?. chain counts as no access.
            if (appointment.IsPrivate && set.SyncOffice && appointment.PhysicianId != set.OfficePhysicians.Current)
            {
                var hasAccessToPrivateAppointment =
                    set.OfficePhysicians?.Physicians?.FirstOrDefault(x => x.Id == appointment.PhysicianId)
                        ?.HasAccessToPrivateAppointment;
                if (hasAccessToPrivateAppointment == null || hasAccessToPrivateAppointment.GetValueOrDefault() == false)
                    HidePrivateAppointment = true;
            }

            // Both repositories receive the appointment, and their calls complete before it is
            // returned to callers that read its Motives.
            await _motiveRepository.FillAppointment(appointment);
            await _assetRepository.FillAppointment(appointment);

            return appointment;
        }

        public async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        private async Task RefreshAsync()
        {
            if (IsRefreshing)
                return;
            await _refreshSemaphore.WaitAsync();

            try
            {
                IsRefreshing = true;
                ShowProgressBar(true);

                // Without a connection the cached data stays on screen, and the finally block
                // still resets the progress state.
                if (!Mobile.Core.Helpers.MobileUnity.Resolve<IConnectivity>().IsConnected)
                    return;

                // Notifications and the appointment refresh concurrently; patient data waits until
                // afterwards because RefreshAppointment may change PatientId.
                await Task.WhenAll(RefreshNotifications(), RefreshAppointment());

                if (PatientId > 0)
                    await RefreshPatients();
            }
            finally
            {
                ShowProgressBar(false);

                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        private async Task RefreshAppointment()
        {
            // A failed server refresh leaves all appointment-related properties unchanged.
            var request = await _appointmentRepository.Refresh();
            if (!request.IsSuccess)
                return;

            var appointment = await GetAppointmentAndFill(_appointmentId);

            // If the appointment is no longer found, PatientId becomes 0, so Appointments and
            // Relation are set to null below.
            PatientId = appointment?.PatientId ?? 0;

            List<Appointment> appointments = null;
            PhysicianPatientRelation relation = null;
            if (PatientId > 0)
            {
                appointments = await _appointmentRepository.AllForPatient(PatientId);
                relation = await _patientRepository.One(PatientId);
            }

            // The results are applied together on the main thread, and motives and assets are
            // rebuilt only when an appointment was found.
            App.InvokeOnMainThread(async () =>
            {
                Appointment = appointment;
                Appointments = appointments;
                Relation = relation;

                if (Appointment != null)
                    await SetMotivesAndAssets(appointment);
            });
        }

        private async Task RefreshNotifications()
        {
            var request = await _notificationRepository.Refresh();
            if (!request.IsSuccess)
                return;

            var notifications = await _notificationRepository.AllForAppointment(_appointmentId);
            App.InvokeOnMainThread(() => { Notifications = notifications; });
        }

        private async Task RefreshPatients()
        {
            var request = await _patientRepository.Refresh();
            if (!request.IsSuccess)
                return;

            var relation = await _patientRepository.One(PatientId);
            App.InvokeOnMainThread(() => { Relation = relation; });
        }

        #endregion

        #region Properties

        public Appointment Appointment
        {
            get => _appointment;
            set
            {
                if (Equals(_appointment, value)) return;
                _appointment = value;
                // DateFormat, HourFormat and IsPrivateAppointment are computed from Appointment,
                // so bound views are told to read them again as well.
                RaisePropertyChanged(nameof(DateFormat));
                RaisePropertyChanged(nameof(HourFormat));
                RaisePropertyChanged(nameof(IsPrivateAppointment));
                RaisePropertyChanged();
            }
        }

        public List<Appointment> Appointments
        {
            get => _appointments;
            set
            {
                if (Equals(Appointments, value)) return;
                _appointments = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get => _motives;
            set
            {
                if (Equals(Motives, value)) return;
                _motives = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get => _assets;
            set
            {
                if (Equals(Assets, value)) return;
                _assets = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Weekday, day and month name of the start, formatted with the CultureInfoExtension
        /// culture; null when there is no appointment.
        /// </summary>
        public string DateFormat =>
            Appointment?.StartDateTime.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);

        /// <summary>
        /// 24-hour times without a leading zero on the hour; for example, a start of 9:05 and an
        /// end of 14:30 give "9:05 - 14:30".
        /// </summary>
        public string HourFormat => Appointment != null
            ? $"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}"
            : null;

        public int PatientId
        {
            get => _patientId;
            private set
            {
                if (_patientId == value) return;
                _patientId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True for an entry that has no patient attached but has a non-empty subject.
        /// </summary>
        public bool IsPrivateAppointment => Appointment != null &&
                                            Appointment.PatientId == null &&
                                            !string.IsNullOrEmpty(Appointment.Subject);

        public PhysicianPatientRelation Relation
        {
            get => _relation;
            set
            {
                if (Equals(_relation, value)) return;
                _relation = value;
                RaisePropertyChanged();
                // Subscribers are notified after the property change, and only when the value
                // actually differs.
                RelationUpdated?.Invoke(this);
            }
        }

        public IEnumerable<NotificationModel> Notifications
        {
            get => _notifications;
            set
            {
                if (Equals(Notifications, value)) return;
                _notifications = value;
                RaisePropertyChanged();
            }
        }

        public bool HidePrivateAppointment
        {
            get => _hidePrivateAppointment;
            set
            {
                if (_hidePrivateAppointment == value) return;
                _hidePrivateAppointment = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        public async Task Confirm()
        {
            // On success the page data is reloaded from the repositories and then refreshed from
            // the server.
            if (await PutRdvModel(AppointmentAction.Confirm))
                await Initialize(false);
        }

        public async Task<bool> DeleteSlot()
        {
            // Returns the result of the web call without reloading, so the caller decides what
            // happens next.
            return await PutRdvModel(AppointmentAction.DeleteSlot);
        }

        public async Task Reset()
        {
            if (await PutRdvModel(AppointmentAction.Reset))
                await Initialize(false);
        }

        private async Task<bool> PutRdvModel(AppointmentAction appointmentAction)
        {
            // A call made while the view model is busy returns false without contacting the
            // service.
            if (IsBusy)
                return false;

            try
            {
                // VerificationAndLock must succeed before any request is built; on every path
                // through the try, the finally block releases ValidationSemaphore and clears
                // IsBusy.
                if (!await VerificationAndLock())
                    return false;

                var rdvModel = new EditRdvModel(Appointment)
                {
                    Action = appointmentAction
                };

                var apiService = Mobile.Core.Helpers.MobileUnity.Resolve<IAppointmentWebService>();

                await apiService.Edit(rdvModel);

                // The boolean comes from SetMessageAndReturn, which receives the service after
                // Edit completes.
                return SetMessageAndReturn(apiService);
            }
            finally
            {
                ValidationSemaphore.Release();
                IsBusy = false;
            }
        }

        #endregion
    }
}
