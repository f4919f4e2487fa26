using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Enums;
using Mobile.Core.Models.Api;

namespace LannoTix.Server
{
    /// <summary>
    /// Appointments and slots: week templates, new slots, bookings, checks, moves and the lists
    /// the SMS reminders are built from.
    /// </summary>
    public partial class Store
    {
        private static readonly Dictionary<CheckError, string> CheckTexts = new Dictionary<CheckError, string>
        {
            [CheckError.Ok] = "Créneau disponible",
            [CheckError.HasEmptySlotWithAsset] = "Un créneau libre avec équipement existe déjà",
            [CheckError.HasAppointment] = "Un rendez-vous occupe déjà ce créneau",
            [CheckError.HasAppointmentToBeConfirmed] = "Un rendez-vous à confirmer occupe déjà ce créneau",
            [CheckError.HasPrivate] = "Un rendez-vous personnel occupe déjà ce créneau",
            [CheckError.HasPrivateToBeConfirmed] = "Un rendez-vous personnel à confirmer occupe déjà ce créneau"
        };

        private readonly List<Appointment> _appointments = new List<Appointment>();
        private readonly Dictionary<int, DateTime> _created = new Dictionary<int, DateTime>();

        private static bool Booked(Appointment a) => !a.IsDeleted && (a.Status == AppointmentStatus.Confirmed || a.Status == AppointmentStatus.ToBeConfirmed);

        private static TimeSpan Hour(string hour)
        {
            var parts = (hour ?? "").Split(':');
            return parts.Length == 2 && int.TryParse(parts[0], out var h) && int.TryParse(parts[1], out var m) ? new TimeSpan(h, m, 0) : throw new Refused(400, "L'heure n'est pas valide.");
        }

        private Appointment Out(Appointment a)
        {
            a.Patient = Pat(a.PatientId);
            a.Assets = a.Assets ?? new List<AppointmentAssetRelation>();
            a.Motives = a.Motives ?? new List<MotiveAppointmentRelation>();
            return a;
        }

        private Appointment Appt(Account user, int id)
        {
            var scope = Scope(user);
            return _appointments.FirstOrDefault(x => x.Id == id && !x.IsDeleted && scope.Contains(x.PhysicianId)) ?? throw new Refused(404, "Rendez-vous introuvable.");
        }

        public List<Appointment> Appointments(Account user, DateTime lmd)
        {
            var scope = Scope(user);
            return _appointments.Where(x => scope.Contains(x.PhysicianId) && x.LastModificationDate > lmd).Select(Out).ToList();
        }

        private Appointment Add(Account user, string physicianId, DateTime start, double minutes)
        {
            var a = new Appointment { Id = NextId(), PhysicianId = physicianId, StartDateTime = start, EndDateTime = start.AddMinutes(minutes), Status = AppointmentStatus.Available };
            _created[a.Id] = Now;
            _appointments.Add(Touch(Out(a), user));
            return a;
        }

        private void Remove(Account user, Appointment a)
        {
            a.IsDeleted = true;
            Touch(a, user);
        }

        private IEnumerable<Appointment> Overlapping(string physicianId, DateTime start, DateTime end, ICollection<int> except)
        {
            return _appointments.Where(x => x.PhysicianId == physicianId && !x.IsDeleted && x.Status != AppointmentStatus.Cancelled && x.Status != AppointmentStatus.NotConfirmed
                                            && x.StartDateTime < end && start < x.EndDateTime && !except.Contains(x.Id)).ToList();
        }

        /// <summary>
        /// What stands in the way of an appointment from start to end, with the text to show.
        /// </summary>
        private (CheckError Reason, Appointment With, string Message) Check(string physicianId, DateTime start, DateTime end, ICollection<int> except)
        {
            var physician = Physician(physicianId);
            var holiday = physician == null ? null : HolidaysHelper.NextHolidays(physician.CountryEnum, physician.Zipcode, start.Date, start.Date).FirstOrDefault();
            if (holiday != null)
                return (CheckError.Holiday, null, $"Jour férié \"{holiday.Name}\"");
            var over = Overlapping(physicianId, start, end, except).ToList();
            var busy = over.FirstOrDefault(x => x.Status != AppointmentStatus.Available);
            var pending = busy?.Status == AppointmentStatus.ToBeConfirmed;
            var reason = busy == null ? (over.Any(x => x.HasAsset) ? CheckError.HasEmptySlotWithAsset : CheckError.Ok)
                : busy.IsPrivate ? (pending ? CheckError.HasPrivateToBeConfirmed : CheckError.HasPrivate)
                : pending ? CheckError.HasAppointmentToBeConfirmed : CheckError.HasAppointment;
            return (reason, busy ?? over.FirstOrDefault(x => x.HasAsset), CheckTexts[reason]);
        }

        private static bool Blocks(CheckError reason) => reason != CheckError.Ok && reason != CheckError.HasEmptySlotWithAsset;

        /// <summary>
        /// Each weekly repeat of an appointment, against the agenda.
        /// </summary>
        public AppointmentCheckModel Check(Account user, DateTime start, double duration, int count, string userId, int id)
        {
            var physicianId = For(user, userId);
            var results = Enumerable.Range(0, Math.Max(count, 1)).Select(k =>
            {
                var date = start.AddDays(7 * k);
                var check = Check(physicianId, date, date.AddMinutes(duration), new[] { id });
                return new AppointmentCheckDTO
                {
                    Id = check.With?.Id ?? 0, ReccurenceCount = k, Date = date, Reason = check.Reason, Message = check.Message, DontAdd = Blocks(check.Reason),
                    KeepAssets = check.Reason == CheckError.HasEmptySlotWithAsset, DateStr = date.ToString("dddd d MMM HH:mm", Fr), DateFormat = date.ToString("dd-MM-yyyy")
                };
            }).ToList();
            return new AppointmentCheckModel { EndDate = results.Last().Date.ToString("dddd d MMMM yyyy", Fr), NbConflicts = results.Count(x => x.Reason != CheckError.Ok), Results = results };
        }

        /// <summary>
        /// The appointment and the patient's following ones with this physician.
        /// </summary>
        private List<Appointment> Following(Appointment a)
        {
            return new[] { a }.Concat(_appointments.Where(x => x != a && x.PatientId != null && x.PatientId == a.PatientId && x.PhysicianId == a.PhysicianId && Booked(x) && x.StartDateTime > a.StartDateTime)
                .OrderBy(x => x.StartDateTime)).ToList();
        }

        public AppointmentMoveCheckModel MoveCheck(Account user, int id, DateTime start, int duration)
        {
            var a = Appt(user, id);
            var delta = start - a.StartDateTime;
            var moving = Following(a);
            var ids = moving.Select(x => x.Id).ToList();
            return new AppointmentMoveCheckModel
            {
                Results = moving.Select((x, i) =>
                {
                    var newStart = x.StartDateTime + delta;
                    var check = Check(x.PhysicianId, newStart, i == 0 ? newStart.AddMinutes(duration) : newStart + (x.EndDateTime - x.StartDateTime), ids);
                    return new AppointmentMoveCheckDTO
                    {
                        Order = i, Id = x.Id, OldDate = x.StartDateTime.ToString("g", Fr), NewDate = newStart.ToString("g", Fr), Status = x.Status,
                        Reason = check.Reason, Message = check.Message, DontMove = Blocks(check.Reason)
                    };
                }).ToList()
            };
        }

        /// <summary>
        /// The starts of an appointment and of its weekly repeats, less those the user left out.
        /// </summary>
        private static IEnumerable<DateTime> Occurrences(DateTime start, bool recurring, int count, IList<AppointmentCheckDTO> checks)
        {
            return Enumerable.Range(0, recurring ? Math.Max(count, 1) : 1).Where(k => checks?.Any(x => x.ReccurenceCount == k && x.DontAdd) != true).Select(k => start.AddDays(7 * k));
        }

        /// <summary>
        /// A free slot for that time: the one already there, or a new one over the free slots it
        /// covers. Null when the time is taken (or, without create, has no slot).
        /// </summary>
        private Appointment Place(Account user, string physicianId, DateTime start, double minutes, bool create = true)
        {
            var over = Overlapping(physicianId, start, start.AddMinutes(minutes), new int[0]).ToList();
            var slot = over.FirstOrDefault(x => x.Status == AppointmentStatus.Available && x.StartDateTime == start && x.EndDateTime == start.AddMinutes(minutes));
            if (over.Any(x => x.Status != AppointmentStatus.Available) || slot == null && !create)
                return null;
            foreach (var free in over.Where(x => x != slot))
                Remove(user, free);
            return slot ?? Add(user, physicianId, start, minutes);
        }

        /// <summary>
        /// The patient of a booking: an existing one, or a new one from the draft; either way
        /// linked to the physician.
        /// </summary>
        private Patient PatientFor(Account user, string physicianId, bool isNew, int? id, Patient draft, PhoneNumber phone)
        {
            var patient = isNew ? draft : Mine(user, id);
            if (isNew)
            {
                if (string.IsNullOrWhiteSpace(draft?.LastName))
                    throw new Refused(400, "Veuillez saisir le nom de votre patient.");
                draft.PhoneNumbers = draft.PhoneNumbers ?? new ObservableCollection<PhoneNumber>();
                if (!string.IsNullOrWhiteSpace(phone?.Phone) && draft.PhoneNumbers.All(x => x.Phone != phone.Phone))
                    draft.PhoneNumbers.Add(phone);
                Keep(user, draft, null);
            }
            Link(user, patient, physicianId);
            return patient;
        }

        private void Book(Account user, Appointment a, Patient patient, bool confirmed, bool canPatientConfirm)
        {
            a.PatientId = patient.Id;
            a.Subject = patient.ToString().Trim();
            a.IsPrivate = false;
            a.Status = confirmed ? AppointmentStatus.Confirmed : AppointmentStatus.ToBeConfirmed;
            a.CanPatientConfirm = !confirmed && canPatientConfirm;
            Touch(a, user);
            Notify(user, a.PhysicianId, confirmed ? NotificationType.NewAppointment : NotificationType.NewAppointmentToConfirm, "Nouveau rendez-vous",
                $"{a.Subject} le {a.StartDateTime.ToString("g", Fr)}", a);
        }

        private void Private(Account user, Appointment a, string subject)
        {
            a.IsPrivate = true;
            a.Subject = subject;
            a.Status = AppointmentStatus.Confirmed;
            Touch(a, user);
        }

        /// <summary>
        /// The assets and motives ticked, when the caller sends them.
        /// </summary>
        private void Choose(Appointment a, List<AssetSelectionApi> assets, List<MotiveSelectionApi> motives)
        {
            if (assets != null)
            {
                a.Assets = assets.Where(x => x.IsSelected).Select(x => new AppointmentAssetRelation { Id = NextId(), CreationDate = Now, AssetId = x.Id, AppointmentId = a.Id }).ToList();
                a.HasAsset = a.Assets.Any();
            }
            if (motives != null)
                a.Motives = motives.Where(x => x.IsSelected).Select(x => new MotiveAppointmentRelation { CreationDate = Now, AppointmentId = a.Id, MotiveId = x.Id }).ToList();
        }

        /// <summary>
        /// A home visit takes the address given for the patient.
        /// </summary>
        private void Address(Account user, Patient patient, bool atHome, string address, string city, string zipcode)
        {
            if (patient == null || !atHome || string.IsNullOrWhiteSpace(address))
                return;
            patient.Address = address;
            patient.City = city;
            patient.Zipcode = zipcode;
            Touch(patient, user);
        }

        public IEnumerable<AgendaConfigApi> WeekTypes(Account user, string userId)
        {
            var physicianId = For(user, userId);
            return _portal.WeekTypes.Where(x => x.PhysicianId == physicianId).Select(x => x.Config).ToList();
        }

        /// <summary>
        /// Lays the template's free slots over the weeks from start to end, every 1, 2 or 3 weeks.
        /// </summary>
        public void AssignWeek(Account user, AssignConfigurationModel model, bool isOffice)
        {
            var physicianId = isOffice ? For(user, model.PhysicianId) : user.PhysicianId;
            var week = _portal.WeekTypes.FirstOrDefault(x => x.PhysicianId == physicianId && x.Config.Id == model.SelectedAgendaConfig) ?? throw new Refused(404, "Semaine type introuvable.");
            var from = model.StartDate.Date;
            var to = model.EndDate.Date.AddDays(1);
            if (model.DeletePreviousSlots)
            {
                foreach (var free in _appointments.Where(x => x.PhysicianId == physicianId && !x.IsDeleted && x.Status == AppointmentStatus.Available && x.StartDateTime >= from && x.StartDateTime < to).ToList())
                    Remove(user, free);
            }
            for (var monday = from.AddDays(-(((int)from.DayOfWeek + 6) % 7)); monday < to; monday = monday.AddDays(7 * ((int)model.AssignPeriod + 1)))
            {
                foreach (var slot in week.Slots)
                {
                    var start = monday.AddDays(((int)slot.Day + 6) % 7) + Hour(slot.Start);
                    if (start < from || start >= to || model.RecurrenceCheck?.Any(x => x.DontAdd && x.DateFormat == start.ToString("dd-MM-yyyy")) == true)
                        continue;
                    var duplicated = Overlapping(physicianId, start, start.AddMinutes(slot.Duration), new int[0]).Any();
                    if (!(duplicated && model.DontDuplicate))
                        Add(user, physicianId, start, slot.Duration).IsSlotDuplicated = duplicated;
                }
            }
            week.Config.LastSet = Now;
        }

        /// <summary>
        /// A free slot, a booking or a personal appointment, repeated weekly when asked.
        /// </summary>
        public void NewSlot(Account user, NewSlotModel model, bool isOffice)
        {
            var physicianId = isOffice ? For(user, model.PhysicianId) : user.PhysicianId;
            if (model.PhoneNumber != null)
                model.PhoneNumber.PhoneNumberType = (PhoneNumberType)model.PhoneType;
            var patient = model.NewSlotAction != NewSlotAction.AddPatient ? null
                : PatientFor(user, physicianId, model.IsNewPatient, model.Patient_Id, new Patient { LastName = model.LastName, FirstName = model.FirstName, MailAddress = model.Email }, model.PhoneNumber);
            Address(user, patient, model.IsAtHome, model.Address, model.City, model.Zipcode);
            var made = 0;
            foreach (var start in Occurrences(model.SlotDate.Date + Hour(model.Hour), model.IsRecurring, model.RecurrenceCount, model.RecurrenceCheck))
            {
                var a = Place(user, physicianId, start, model.Duration, !model.DontCreateSlots);
                if (a == null)
                    continue;
                a.IsAtHome = model.IsAtHome;
                a.IsBlocked = model.IsBlocked;
                a.Description = model.Description;
                if (patient != null)
                    Book(user, a, patient, model.IsRdvConfirmed, model.CanPatientConfirm);
                else if (model.NewSlotAction == NewSlotAction.AddPrivate)
                    Private(user, a, model.Subject);
                else
                    Touch(a, user);
                Choose(a, model.Assets, model.Motives);
                made++;
            }
            if (made == 0)
                throw new Refused(409, "Ce créneau est déjà occupé.");
        }

        /// <summary>
        /// Books the patient into the free slots chosen, or into a new slot at the date given.
        /// </summary>
        public SuccessModel<PatientSummary> New(Account user, NewRdvModel model)
        {
            var slots = (model.Slots ?? new string[0]).Select(x => Appt(user, int.Parse(x))).ToList();
            if (slots.Any(x => x.Status != AppointmentStatus.Available))
                throw new Refused(409, "Un des créneaux choisis n'est plus disponible.");
            if (!slots.Any())
            {
                if (!model.NewSlot)
                    throw new Refused(400, "Veuillez choisir un créneau.");
                slots.Add(Place(user, user.PhysicianId, model.Date.Date + Hour(model.StartHour), model.Duration) ?? throw new Refused(409, "Ce créneau est déjà occupé."));
            }
            var draft = model.Patient ?? new Patient();
            draft.LastName = draft.LastName ?? model.LastName;
            var patient = PatientFor(user, slots[0].PhysicianId, model.IsNewPatient, draft.Id, draft, model.PhoneNumber);
            foreach (var slot in slots)
            {
                Link(user, patient, slot.PhysicianId);
                slot.Description = model.PrivateNote;
                Book(user, slot, patient, model.IsRdvConfirmed, model.CanPatientConfirm);
            }
            return new SuccessModel<PatientSummary>
            {
                IsSuccess = true, Model = new PatientSummary(patient),
                Message = slots.Count > 1 ? $"{slots.Count} rendez-vous ont été pris pour {patient}." : $"Le rendez-vous a été pris pour {patient}."
            };
        }

        /// <summary>
        /// The actions on one appointment of the agenda.
        /// </summary>
        public SuccessModel<Appointment> Edit(Account user, EditRdvModel model)
        {
            var a = Appt(user, model.Appointment?.Id ?? 0);
            var minutes = (a.EndDateTime - a.StartDateTime).TotalMinutes;
            string message;
            switch (model.Action)
            {
                case AppointmentAction.AddPatient:
                    if (a.Status != AppointmentStatus.Available)
                        throw new Refused(409, "Ce créneau n'est plus disponible.");
                    var patient = model.Appointment.IsPrivate ? null
                        : PatientFor(user, a.PhysicianId, model.IsNewPatient, model.PatientId, new Patient { LastName = model.LastName, FirstName = model.FirstName, MailAddress = model.Email }, model.PhoneNumber);
                    Address(user, patient, model.IsAtHome, model.Address, model.City, model.Zipcode);
                    foreach (var start in Occurrences(a.StartDateTime, model.IsRecurring, model.RecurrenceCount, model.RecurrenceCheck))
                    {
                        var x = start == a.StartDateTime ? a : Place(user, a.PhysicianId, start, minutes);
                        if (x == null)
                            continue;
                        x.Description = model.Description;
                        x.IsAtHome = model.IsAtHome;
                        if (patient == null)
                            Private(user, x, model.Appointment.Subject);
                        else
                            Book(user, x, patient, model.IsRdvConfirmed, model.Appointment.CanPatientConfirm);
                        Choose(x, model.HandleAssets ? model.Assets : null, model.HandleMotives ? model.Motives : null);
                    }
                    message = "Le rendez-vous a été pris.";
                    break;
                case AppointmentAction.DeleteSlot:
                    Remove(user, a);
                    Notify(user, a.PhysicianId, NotificationType.AppointmentDeleted, "Créneau supprimé", a.StartDateTime.ToString("g", Fr), a);
                    message = "Le créneau a été supprimé.";
                    break;
                case AppointmentAction.Move:
                    Move(user, a, model);
                    message = "Le rendez-vous a été déplacé.";
                    break;
                case AppointmentAction.Update:
                    Update(user, a, model);
                    message = "Le rendez-vous a été mis à jour.";
                    break;
                case AppointmentAction.Cancel:
                case AppointmentAction.Unconfirm:
                    a.Status = model.Action == AppointmentAction.Cancel ? AppointmentStatus.Cancelled : AppointmentStatus.NotConfirmed;
                    a.IsLateCancellation = model.Appointment.IsLateCancellation;
                    Touch(a, user);
                    if (model.CreateNewSlot)
                        Place(user, a.PhysicianId, a.StartDateTime, minutes);
                    Notify(user, a.PhysicianId, NotificationType.AppointmentCanceled, "Rendez-vous annulé", $"{a.Subject} le {a.StartDateTime.ToString("g", Fr)}", a);
                    message = model.Action == AppointmentAction.Cancel ? "Le rendez-vous a été annulé." : "Le rendez-vous a été refusé.";
                    break;
                case AppointmentAction.Confirm:
                    a.Status = a.Status == AppointmentStatus.ToBeCancelled ? AppointmentStatus.Cancelled : AppointmentStatus.Confirmed;
                    a.CanPatientConfirm = false;
                    Touch(a, user);
                    Notify(user, a.PhysicianId, NotificationType.AppointmentConfirmed, "Rendez-vous confirmé", $"{a.Subject} le {a.StartDateTime.ToString("g", Fr)}", a);
                    message = "Le rendez-vous a été confirmé.";
                    break;
                case AppointmentAction.Reset:
                    a.PatientId = null;
                    a.Subject = a.Description = null;
                    a.IsPrivate = a.IsAtHome = a.IsBlocked = a.CanPatientConfirm = a.IsLateCancellation = false;
                    a.Status = AppointmentStatus.Available;
                    a.Motives = new List<MotiveAppointmentRelation>();
                    Touch(a, user);
                    Notify(user, a.PhysicianId, NotificationType.AppointmentReset, "Créneau libéré", a.StartDateTime.ToString("g", Fr), a);
                    message = "Le créneau a été libéré.";
                    break;
                default:
                    throw new Refused(400, "Action inconnue.");
            }
            return new SuccessModel<Appointment> { IsSuccess = true, Message = message, Model = Out(a) };
        }

        /// <summary>
        /// Description, home visit, block, length (taking the free slots the longer length covers)
        /// and, for a cancelled one, a free slot in its place.
        /// </summary>
        private void Update(Account user, Appointment a, EditRdvModel model)
        {
            var end = a.StartDateTime.AddMinutes(model.NewDuration > 0 ? model.NewDuration : (a.EndDateTime - a.StartDateTime).TotalMinutes);
            if (end > a.EndDateTime)
            {
                var over = Overlapping(a.PhysicianId, a.EndDateTime, end, new[] { a.Id }).ToList();
                if (over.Any(x => x.Status != AppointmentStatus.Available) || over.Any() && !model.DeleteSlots)
                    throw new Refused(409, "La nouvelle durée chevauche un autre créneau.");
                over.ForEach(x => Remove(user, x));
            }
            a.EndDateTime = end;
            a.Description = model.Description ?? a.Description;
            a.IsAtHome = model.IsAtHome;
            a.IsBlocked = model.Block;
            if (a.Status == AppointmentStatus.ToBeConfirmed)
                a.CanPatientConfirm = model.Appointment.CanPatientConfirm;
            if (model.PatientId != null && model.PatientId != a.PatientId && a.PatientId != null)
            {
                var patient = Mine(user, model.PatientId);
                Link(user, patient, a.PhysicianId);
                a.PatientId = patient.Id;
                a.Subject = patient.ToString().Trim();
            }
            Address(user, Pat(a.PatientId), model.IsAtHome, model.Address, model.City, model.Zipcode);
            Choose(a, model.HandleAssets ? model.Assets : null, model.HandleMotives ? model.Motives : null);
            Touch(a, user);
            if (model.CreateNewSlot && (a.Status == AppointmentStatus.Cancelled || a.Status == AppointmentStatus.NotConfirmed || a.Status == AppointmentStatus.ToBeCancelled))
                Place(user, a.PhysicianId, a.StartDateTime, (a.EndDateTime - a.StartDateTime).TotalMinutes);
        }

        /// <summary>
        /// Moves the appointment (and the patient's following ones when asked, less those the
        /// check left out) by the same delta. With swap, a free slot at the new place goes to the
        /// old one.
        /// </summary>
        private void Move(Account user, Appointment a, EditRdvModel model)
        {
            var delta = model.Day.Date + Hour(model.Hour) - a.StartDateTime;
            var moving = (model.MoveEveryNextAppointmentsAtDate ? Following(a) : new List<Appointment> { a })
                .Where(x => x == a || model.MoveCheck?.Any(c => c.Id == x.Id && c.DontMove) != true).ToList();
            var ids = moving.Select(x => x.Id).ToList();
            var plan = moving.Select(x => (Item: x, Start: x.StartDateTime + delta, End: x.StartDateTime + delta + (x == a ? TimeSpan.FromMinutes(model.Duration) : x.EndDateTime - x.StartDateTime))).ToList();
            var taken = plan.FirstOrDefault(p => Overlapping(p.Item.PhysicianId, p.Start, p.End, ids).Any(x => x.Status != AppointmentStatus.Available));
            if (taken.Item != null)
                throw new Refused(409, $"Le créneau du {taken.Start.ToString("g", Fr)} est déjà occupé.");
            foreach (var (x, start, end) in plan)
            {
                var free = Overlapping(x.PhysicianId, start, end, ids).ToList();
                var swap = model.SwapeMove ? free.FirstOrDefault() : null;
                foreach (var other in free.Where(f => f != swap))
                    Remove(user, other);
                if (swap != null)
                {
                    swap.EndDateTime = x.StartDateTime + (swap.EndDateTime - swap.StartDateTime);
                    swap.StartDateTime = x.StartDateTime;
                    Touch(swap, user);
                }
                else if (model.CreateNewSlot)
                    Add(user, x.PhysicianId, x.StartDateTime, (x.EndDateTime - x.StartDateTime).TotalMinutes);
                var previous = x.StartDateTime;
                x.StartDateTime = start;
                x.EndDateTime = end;
                Touch(x, user);
                Notify(user, x.PhysicianId, NotificationType.AppointmentMoved, "Rendez-vous déplacé", $"{x.Subject} le {start.ToString("g", Fr)}", x, previous);
            }
        }

        /// <summary>
        /// The booked, non-personal appointments of the office.
        /// </summary>
        private IEnumerable<Appointment> OfficeBookings(Account user, bool withCancelled = false)
        {
            var scope = Scope(user);
            return _appointments.Where(x => scope.Contains(x.PhysicianId) && !x.IsDeleted && !x.IsPrivate && x.PatientId != null && (Booked(x) || withCancelled && x.Status == AppointmentStatus.Cancelled));
        }

        private SmsOffice Sms(IEnumerable<Appointment> appointments)
        {
            var list = appointments.OrderBy(x => x.StartDateTime).ToList();
            return new SmsOffice
            {
                Appointments = list.Select(x => new AppointmentSmsDTO
                {
                    Id = x.Id, Subject = x.Subject, Status = x.Status, StartDateTime = x.StartDateTime, EndDateTime = x.EndDateTime, PhysicianId = x.PhysicianId,
                    PatientId = x.PatientId, Patient = Pat(x.PatientId), IsAtHome = x.IsAtHome, BillReminder = x.BillReminder
                }).ToList(),
                Physicians = list.Select(x => x.PhysicianId).Distinct().Select(Physician).Where(x => x != null).Select(Color).ToList()
            };
        }

        /// <summary>
        /// The office's appointments to remind for the trigger: the day after (or two days after)
        /// or what is left of today.
        /// </summary>
        public SmsOffice SmsForOffice(Account user, SmsOfficeModel model)
        {
            var start = model.Trigger == MobileSmsTrigger.Today ? Now : Now.Date.AddDays(model.Trigger == MobileSmsTrigger.LaunchThe2DaysBeforeAt19 ? 2 : 1);
            var end = start.AddDays(1);
            return Sms(OfficeBookings(user).Where(x => x.StartDateTime >= start && x.StartDateTime <= end && (x.Status == AppointmentStatus.Confirmed || model.IncludeToBeConfirmed)));
        }

        public SmsOffice SmsForDay(Account user, DateTime date, string physicianId, bool includeCancelled)
        {
            return Sms(OfficeBookings(user, includeCancelled).Where(x => x.StartDateTime.Date == date.Date && (string.IsNullOrEmpty(physicianId) || x.PhysicianId == physicianId)));
        }

        /// <summary>
        /// Per patient, the coming appointments, for patients with one booked (or starting, or
        /// changed since) that day.
        /// </summary>
        public AppointmentsSummaries SmsSummary(Account user, DateTime date, string physicianId, AppointmentSummaryCriteria criteria)
        {
            var now = Now;
            bool Hit(Appointment x) => criteria == AppointmentSummaryCriteria.BookedThatDay ? _created[x.Id].Date == date.Date
                : criteria == AppointmentSummaryCriteria.StartThatDay ? x.StartDateTime.Date == date.Date
                : x.LastModificationDate >= date.Date;
            // "-1" is the whole office.
            var summaries = OfficeBookings(user).Where(x => x.StartDateTime >= now && (string.IsNullOrEmpty(physicianId) || physicianId == "-1" || x.PhysicianId == physicianId))
                .GroupBy(x => x.PatientId.Value).Where(g => g.Any(Hit)).Select(g =>
                {
                    var patient = Pat(g.Key);
                    return new PatientAppointmentSummary
                    {
                        PatientId = g.Key, ModificationsCount = g.Count(Hit),
                        Patient = new PatientSmsDTO { Id = patient.Id, LastName = patient.LastName, FirstName = patient.FirstName, PhoneNumbers = patient.PhoneNumbers.ToList() },
                        Appointments = g.OrderBy(x => x.StartDateTime).Select(x => new AppointmentSummary { Id = x.Id, StartDateTime = x.StartDateTime, PhysicianId = x.PhysicianId }).ToList()
                    };
                }).ToList();
            return new AppointmentsSummaries { Summaries = summaries, Physicians = Office(user).Physicians };
        }
    }
}
