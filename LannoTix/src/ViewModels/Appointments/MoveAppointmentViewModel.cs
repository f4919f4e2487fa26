/*
 * Backs a form that moves an appointment to a new date, start time and duration. Initialize loads
 * the appointment and seeds Date, Time and Duration from it. For a non-private appointment it also
 * rewrites the option label with the weekday and subject. CheckAppointments asks the server about
 * conflicts only when every following appointment is being moved. Validate packs the form values
 * and any stored check results into an EditRdvModel with the Move action and sends it through
 * Edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Dto;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.ViewModels.Appointments
{
    public class MoveAppointmentViewModel : PageViewModelBase
    {
        private readonly AppointmentRepository _appointmentRepository = Mobile.Core.Helpers.MobileUnity.Resolve<AppointmentRepository>();
        private int _id;
        /// <summary>
        /// Both options are on by default, and the generic label is kept for private appointments.
        /// </summary>
        private bool _swapeMove = true;
        private string _moveText = "Déplacer tous les prochains rendez-vous";

        /// <summary>
        /// Unlike the edit view model, this has no load guard, so each call reloads. The id is
        /// stored before loading, so CheckAppointments can use it even if no appointment is found.
        /// In that case Date, Time and Duration keep their previous values.
        /// </summary>
        public async Task Initialize(int id)
        {
            _id = id;
            try
            {
                IsRefreshing = true;
                Appointment = await _appointmentRepository.One(id);
                if (Appointment != null)
                {
                    var date = Appointment.StartDateTime;
                    if (Appointment.IsPrivate == false)
                    {
                        // The weekday name uses the current culture.
                        MoveText =
                            $"Déplacer tous les prochains rendez-vous du {date:dddd} avec {Appointment.Subject}";
                    }
                    Date = date;
                    // Only hours, minutes and seconds are kept, and fractions of a second are
                    // dropped.
                    Time = new TimeSpan(date.Hour, date.Minute, date.Second);
                    // The result is truncated to whole minutes. Example: 9:00 to 9:45:30 gives 45.
                    Duration = (int)(Appointment.EndDateTime - date).TotalMinutes;
                }
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private Appointment _appointment;
        private DateTime _date;
        private TimeSpan _time;
        private int _duration;
        private bool _moveEveryNextAppointmentsAtDate;
        private IList<AppointmentMoveCheckDTO> _appointmentCheckDtos;
        private string _checkMessage;

        public Appointment Appointment
        {
            get
            {
                return _appointment;
            }
            set
            {
                if (Equals(_appointment, value)) return;
                _appointment = value;
                RaisePropertyChanged(nameof(HourFormat));
                RaisePropertyChanged(nameof(DateFormat));
                RaisePropertyChanged();
            }
        }

        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (DateTime.Equals(_date, value)) return;
                _date = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan Time
        {
            get
            {
                return _time;
            }
            set
            {
                if (TimeSpan.Equals(_time, value)) return;
                _time = value;
                RaisePropertyChanged();
            }
        }

        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration == value) return;
                _duration = value;
                RaisePropertyChanged();
            }
        }

        public bool SwapeMove
        {
            get
            {
                return _swapeMove;
            }
            set
            {
                if (_swapeMove == value) return;
                _swapeMove = value;
                RaisePropertyChanged();
            }
        }

        public bool MoveEveryNextAppointmentsAtDate
        {
            get
            {
                return _moveEveryNextAppointmentsAtDate;
            }
            set
            {
                if (_moveEveryNextAppointmentsAtDate == value) return;
                _moveEveryNextAppointmentsAtDate = value;
                RaisePropertyChanged();
            }
        }

        public IList<AppointmentMoveCheckDTO> AppointmentCheckDtos
        {
            get
            {
                return _appointmentCheckDtos;
            }
            set
            {
                if (Equals(AppointmentCheckDtos, value)) return;
                _appointmentCheckDtos = value;
                RaisePropertyChanged();
            }
        }

        public string CheckMessage
        {
            get
            {
                return _checkMessage;
            }
            set
            {
                if (string.Equals(_checkMessage, value, StringComparison.Ordinal)) return;
                _checkMessage = value;
                RaisePropertyChanged();
            }
        }

        public string HourFormat
            =>
                Appointment != null
                    ? $"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}"
                    : null;

        public string DateFormat => Appointment?.StartDateTime.ToString("dddd d MMMM",
            Mobile.Core.Extensions.CultureInfoExtension.DateTimeUpperCase);

        public string MoveText
        {
            get
            {
                return _moveText;
            }
            set
            {
                if (string.Equals(_moveText, value, StringComparison.Ordinal)) return;
                _moveText = value;
                RaisePropertyChanged();
            }
        }

        public async Task CheckAppointments()
        {
            // The message is cleared first. The method returns without a request when offline,
            // when only this appointment is moved, or when Duration is below 1. Those early
            // returns leave AppointmentCheckDtos unchanged, and Validate sends whatever they hold.
            CheckMessage = null;
            if (Mobile.Core.Helpers.MobileUnity.Resolve<IConnectivity>().IsConnected == false) return;
            if (MoveEveryNextAppointmentsAtDate == false) return;
            if (Duration < 1) return;
            var appointmentApi = Mobile.Core.Helpers.MobileUnity.Resolve<IAppointmentWebService>();
            var result = await appointmentApi.CheckMoveAppointment(_id, Date, Time, Duration);
            if (appointmentApi.IsSuccess)
            {
                // On success the results are stored and no message is set.
                this.AppointmentCheckDtos = result.Results?.ToArray();
            }
            else
            {
                CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";
            }
        }

        public async Task<bool> Validate()
        {
            // Returns false while busy. After that check, the finally block releases
            // ValidationSemaphore and clears IsBusy on every path, including the early returns
            // below.
            if (IsBusy) return false;
            try
            {
                var isConnected = await VerificationAndLock();
                if (!isConnected) return false;
                if (Appointment == null) return false;
                // A zero or negative duration shows a warning and stops before anything is sent.
                if (Duration <= 0)
                {
                    MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Warn, "La durée doit être positive", false);
                    return false;
                }
                // Hour joins hours and minutes with no zero padding, so 9:05 becomes "9:5", and
                // seconds are not sent.
                var editRdvModel = new EditRdvModel(Appointment)
                {
                    Action = AppointmentAction.Move,
                    Duration = Duration,
                    SwapeMove = SwapeMove,
                    MoveEveryNextAppointmentsAtDate = MoveEveryNextAppointmentsAtDate,
                    Day = Date,
                    Hour = Time.Hours + ":" + Time.Minutes,
                    MoveCheck = AppointmentCheckDtos
                };
                editRdvModel.ConsolidateBeforeSending();
                var apiService = Mobile.Core.Helpers.MobileUnity.Resolve<IAppointmentWebService>();
                await apiService.Edit(editRdvModel);
                // Success and the user message are taken from the service by SetMessageAndReturn;
                // the return value of Edit is not used.
                return SetMessageAndReturn(apiService);
            }
            finally
            {
                ValidationSemaphore.Release();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Nothing is loaded here; Initialize has to be awaited before the form shows any data.
        /// </summary>
        public MoveAppointmentViewModel()
        {
        }
    }
}
