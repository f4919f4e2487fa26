/*
 * Keeps a server's state in memory: a JSON seed file fills the portal data and accounts, and the
 * methods answer the apps' requests from lists and dictionaries held by one Store instance.
 * Sign-in compares a PBKDF2 hash of the password with the account's salted hash and hands out a
 * random hex token, which Me later looks up from the bearer header or the access_token query
 * value. Many reads and writes go through Scope, which gathers the physicians who share a current
 * office with the account. A caller can therefore reach colleagues' patients, notes and documents,
 * and where a physician is named outside that scope, For falls back to the account's own id.
 * Writes stamp items through Touch and Tick, whose dates keep rising even within one clock tick,
 * and the sync reads return the items dated after the date the app sends. Deleting a note or
 * document sets IsDeleted instead of removing it, so the deletion still reaches the apps through
 * those change-since reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Bridge;
using LannoTix.Models.Api.Bulk;
using LannoTix.Models.Api.PatientModels;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;
using Mobile.Core.Extensions;
using Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LannoTix.Server
{
    /// <summary>
    /// What only the web portal creates; a --seed file holds it with the app's JSON keys. Ids in it
    /// stay under 1000, the ids the server gives start above.
    /// </summary>
    public class Seed
    {
        public List<SeedUser> Users = new List<SeedUser>();
        public List<OfficeApi> Offices = new List<OfficeApi>();
        public List<OfficePhysician> Physicians = new List<OfficePhysician>();
        public List<OfficeRelationApi> OfficeRelations = new List<OfficeRelationApi>();
        public List<Motive> Motives = new List<Motive>();
        public List<Asset> Assets = new List<Asset>();
        public List<WeekType> WeekTypes = new List<WeekType>();
        public List<DocumentationTitleApi> Tutorials = new List<DocumentationTitleApi>();
        public List<SeedVersion> Versions = new List<SeedVersion>();
        public List<NotificationModel> Notifications = new List<NotificationModel>();
    }

    public class SeedUser
    {
        public string UserName;
        public string Password;
        public string PhysicianId;
    }

    /// <summary>
    /// A published version and the apps (AppType flags) it is for.
    /// </summary>
    public class SeedVersion : ApplicationVersion
    {
        public AppType Type;
    }

    /// <summary>
    /// A physician's week template: slots by day of the week and "HH:mm" start.
    /// </summary>
    public class WeekType
    {
        public string PhysicianId;
        public AgendaConfigApi Config;
        public List<SlotTemplate> Slots = new List<SlotTemplate>();
    }

    public class SlotTemplate
    {
        public DayOfWeek Day;
        public string Start;
        public int Duration;
    }

    public class Account
    {
        public string UserName;
        public string Salt;
        public string Hash;
        public string PhysicianId;
    }

    /// <summary>
    /// Everything the server holds, with the rules of each resource. The agenda's part is in
    /// Agenda.cs.
    /// </summary>
    public partial class Store
    {
        private static readonly CultureInfo Fr = CultureInfo.GetCultureInfo("fr-FR");
        private static readonly Dictionary<string, FileType> FileTypes = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase)
        {
            [".pdf"] = FileType.Pdf, [".jpg"] = FileType.Image, [".jpeg"] = FileType.Image, [".png"] = FileType.Image, [".gif"] = FileType.Image,
            [".doc"] = FileType.Word, [".docx"] = FileType.Word, [".xls"] = FileType.Excel, [".xlsx"] = FileType.Excel, [".csv"] = FileType.Excel,
            [".ppt"] = FileType.PowerPoint, [".pptx"] = FileType.PowerPoint, [".txt"] = FileType.Text, [".mp3"] = FileType.Audio,
            [".wav"] = FileType.Audio, [".mp4"] = FileType.Video, [".mov"] = FileType.Video, [".zip"] = FileType.Archive, [".ics"] = FileType.Calendar
        };

        private readonly Seed _portal = new Seed();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, AuthPayload> _devices = new Dictionary<string, AuthPayload>();
        private readonly Dictionary<string, PhysicianParameters> _parameters = new Dictionary<string, PhysicianParameters>();
        private readonly List<Patient> _patients = new List<Patient>();
        private readonly List<PhysicianPatientRelation> _relations = new List<PhysicianPatientRelation>();
        private readonly List<NoteApi> _notes = new List<NoteApi>();
        private readonly List<NotificationModel> _notifications = new List<NotificationModel>();
        private readonly List<PhysicianFile> _documents = new List<PhysicianFile>();
        private readonly Dictionary<int, byte[]> _blobs = new Dictionary<int, byte[]>();
        private readonly List<(int Id, string PhysicianId, DataFileModel Model, string Name, byte[] Data)> _dataFiles = new List<(int, string, DataFileModel, string, byte[])>();
        private readonly Dictionary<string, (string PhysicianId, PushTokenModel Model)> _pushTokens = new Dictionary<string, (string, PushTokenModel)>();
        private readonly List<SmsBulkLog> _smsTraces = new List<SmsBulkLog>();
        private readonly List<string> _mails = new List<string>();
        private readonly List<MobileExceptionReport> _errors = new List<MobileExceptionReport>();
        private readonly List<ContactApiModel> _contacts = new List<ContactApiModel>();
        private int _lastId = 1000;
        private DateTime _lastTick;

        public Store(string seedPath)
        {
            if (seedPath == null)
                return;
            JsonConvert.PopulateObject(File.ReadAllText(seedPath), _portal);
            foreach (var user in _portal.Users)
                AddAccount(user.UserName, user.Password, user.PhysicianId);
            foreach (var motive in _portal.Motives)
            {
                motive.AssetsInRelation = motive.AssetsInRelation ?? new List<MotiveAssetRelation>();
                motive.LastModificationDate = Tick();
            }
            foreach (var asset in _portal.Assets)
                asset.LastModificationDate = Tick();
            // Notifications with their author, e.g. a patient's message.
            foreach (var notification in _portal.Notifications)
            {
                notification.LastModificationDate = Tick();
                _notifications.Add(notification);
            }
        }

        private static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

        private int NextId() => ++_lastId;

        /// <summary>
        /// A strictly increasing modification date, so "changed since" never misses a write.
        /// </summary>
        private DateTime Tick()
        {
            var now = Now;
            return _lastTick = now > _lastTick ? now : _lastTick.AddTicks(1);
        }

        private T Touch<T>(T item, Account user) where T : ModelBaseApi
        {
            item.LastModificationDate = Tick();
            item.ModifiedBy = user.UserName;
            return item;
        }

        private void Notify(Account user, string physicianId, NotificationType type, string title, string message, Appointment appointment = null, DateTime? previous = null)
        {
            _notifications.Add(Touch(new NotificationModel
            {
                Id = NextId(), PhysicianId = physicianId, PatientId = appointment?.PatientId, AppointmentId = appointment?.Id, Title = title, Message = message,
                CreationDate = Now, AppointmentDate = appointment?.StartDateTime, AppointmentPreviousDate = previous, NotificationType = type, NotificationAuthor = NotificationAuthor.Physician
            }, user));
        }

        #region Accounts and tokens

        private static string Hash(string password, string salt)
        {
            return Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password ?? "", Convert.FromBase64String(salt), 100000, HashAlgorithmName.SHA256, 32));
        }

        private void AddAccount(string userName, string password, string physicianId)
        {
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            _accounts.Add(new Account { UserName = userName, Salt = salt, Hash = Hash(password, salt), PhysicianId = physicianId });
            Parameters(physicianId);
        }

        public LoginResponseDTO SignIn(ApiCredentials credentials)
        {
            var account = _accounts.FirstOrDefault(x => string.Equals(x.UserName, credentials.Login, StringComparison.OrdinalIgnoreCase));
            if (account == null || !CryptographicOperations.FixedTimeEquals(Convert.FromBase64String(account.Hash), Convert.FromBase64String(Hash(credentials.Password, account.Salt))))
                throw new Refused(400, "Identifiant ou mot de passe incorrect.");
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            _tokens[token] = account;
            return new LoginResponseDTO { Token = token, TokenType = "bearer", ExpiresIn = 1209600 };
        }

        private static string TokenOf(HttpContext c)
        {
            var header = c.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : c.Request.Query["access_token"].ToString();
        }

        /// <summary>
        /// The account of the request's token (bearer header, or access_token for downloads).
        /// </summary>
        public Account Me(HttpContext c)
        {
            return _tokens.TryGetValue(TokenOf(c), out var account) ? account : throw new Refused(401, "Votre session a expiré, veuillez vous reconnecter.");
        }

        /// <summary>
        /// Checks the token; with a payload, records which app and device use it.
        /// </summary>
        public TokenResult TokenInfo(HttpContext c, AuthPayload payload)
        {
            var account = Me(c);
            if (payload != null)
                _devices[TokenOf(c)] = payload;
            return new TokenResult { Access_Token = TokenOf(c), Token_Type = "bearer", UserName = account.UserName };
        }

        /// <summary>
        /// What the account form sends: a physician alone in a new office. Refusals are 412 with
        /// the list of reasons.
        /// </summary>
        public IResult CreateAccount(JObject form)
        {
            string S(string key) => (string)form[key];
            var errors = new List<string>();
            if ((S("u") ?? "").Length < 6)
                errors.Add("L'identifiant doit contenir au moins 6 caractères.");
            else if (_accounts.Any(x => string.Equals(x.UserName, S("u"), StringComparison.OrdinalIgnoreCase)))
                errors.Add("Cet identifiant est déjà utilisé.");
            if ((S("p") ?? "").Length < 6)
                errors.Add("Le mot de passe doit contenir au moins 6 caractères.");
            else if (S("p") != S("cp"))
                errors.Add("Les mots de passe ne correspondent pas.");
            if (!Regex.IsMatch(S("m") ?? "", AppConfig.MailRegex))
                errors.Add("L'adresse e-mail n'est pas valide.");
            if (errors.Any())
                return Results.Content(JsonConvert.SerializeObject(errors.Select(x => new ErrorModel { Message = x })), "application/json", null, 412);

            var zipcode = form["z"]?.Type == JTokenType.Integer ? (int?)form["z"] : null;
            var country = form["cn"]?.ToObject<CountryEnum>() ?? default(CountryEnum);
            var office = new OfficeApi { Id = NextId(), Name = $"Cabinet {S("n")}", Address = S("ad"), Zipcode = zipcode, City = S("c"), CountryEnum = country, PhoneNumbers = form["pn"]?.ToObject<List<PhoneNumber>>() ?? new List<PhoneNumber>() };
            var physician = new OfficePhysician
            {
                Id = Guid.NewGuid().ToString(), Name = $"{S("n")} {S("f")}", LastName = S("n"), FirstName = S("f"), Address = S("ad"), Zipcode = zipcode, City = S("c"), CountryEnum = country,
                ExpirationDate = Now.AddYears(1), MemberInOfficeSince = Now, HasReaderAccess = true, HasAccessToPrivateAppointment = true
            };
            _portal.Offices.Add(office);
            _portal.Physicians.Add(physician);
            _portal.OfficeRelations.Add(new OfficeRelationApi { PhysicianId = physician.Id, OfficeId = office.Id, Filters = new List<WeekDayFilter>() });
            AddAccount(S("u"), S("p"), physician.Id);
            return Results.Ok();
        }

        public IResult Contact(ContactApiModel message)
        {
            _contacts.Add(message);
            return Results.Ok();
        }

        /// <summary>
        /// The same error from the same version is kept once.
        /// </summary>
        public IResult Error(MobileExceptionReport report)
        {
            if (!_errors.Any(x => x.Message == report.Message && x.Type == report.Type && x.Version == report.Version))
                _errors.Add(report);
            return Results.Ok();
        }

        /// <summary>
        /// Versions for that app newer than the one it runs: none when it is up to date.
        /// </summary>
        public IEnumerable<ApplicationVersion> Versions(int type, string version)
        {
            var current = new Models.Version(version);
            return _portal.Versions.Where(x => ((int)x.Type & type) != 0 && new Models.Version(x.VersionName) > current).OrderByDescending(x => x.VersionCode).ToList();
        }

        #endregion

        #region Office, parameters, motives, assets, tutorials

        private IEnumerable<int> OfficesOf(string physicianId)
        {
            return _portal.OfficeRelations.Where(x => x.PhysicianId == physicianId && !x.HasLeft).Select(x => x.OfficeId).ToList();
        }

        /// <summary>
        /// The physicians the account may act for: itself and its office colleagues.
        /// </summary>
        private HashSet<string> Scope(Account user)
        {
            var offices = OfficesOf(user.PhysicianId);
            var scope = _portal.OfficeRelations.Where(x => offices.Contains(x.OfficeId) && !x.HasLeft).Select(x => x.PhysicianId).ToHashSet();
            scope.Add(user.PhysicianId);
            return scope;
        }

        /// <summary>
        /// The physician named when it is in scope, else the account's own.
        /// </summary>
        private string For(Account user, string physicianId)
        {
            return !string.IsNullOrEmpty(physicianId) && Scope(user).Contains(physicianId) ? physicianId : user.PhysicianId;
        }

        private OfficePhysician Physician(string id) => _portal.Physicians.FirstOrDefault(x => x.Id == id);

        private static PhysicianSMSColorDTO Color(OfficePhysician physician)
        {
            return new PhysicianSMSColorDTO { ApplicationUserId = physician.Id, PhysicianColor = physician.PhysicianColor, LastName = physician.LastName, FirstName = physician.FirstName };
        }

        public OfficePhysicians Office(Account user)
        {
            var scope = Scope(user);
            var offices = OfficesOf(user.PhysicianId);
            return new OfficePhysicians
            {
                Current = user.PhysicianId,
                Physicians = _portal.Physicians.Where(x => scope.Contains(x.Id)).ToList(),
                PhysicianOfficeRelations = _portal.OfficeRelations.Where(x => offices.Contains(x.OfficeId)).ToList(),
                AllOffices = _portal.Offices.Where(x => offices.Contains(x.Id)).ToList()
            };
        }

        public List<PhysicianSMSColorDTO> Shared(Account user)
        {
            var scope = Scope(user);
            return _portal.Physicians.Where(x => scope.Contains(x.Id)).Select(Color).ToList();
        }

        private PhysicianParameters Parameters(string physicianId)
        {
            if (!_parameters.TryGetValue(physicianId, out var parameters))
            {
                parameters = new PhysicianParameters { PhysicianParameterId = physicianId, LastModificationDate = Tick() };
                _parameters[physicianId] = parameters;
            }
            return parameters;
        }

        /// <summary>
        /// Null when the app's copy (modified at lmd) is current.
        /// </summary>
        public PhysicianParameters Parameters(Account user, DateTime lmd)
        {
            var parameters = Parameters(user.PhysicianId);
            return parameters.LastModificationDate > lmd ? parameters : null;
        }

        /// <summary>
        /// Always in full: the app compares the newest date and the count with its copy itself.
        /// </summary>
        public List<Motive> Motives(Account user)
        {
            var offices = OfficesOf(user.PhysicianId);
            return _portal.Motives.Where(x => offices.Contains(x.OfficeId) && !x.IsDeleted).ToList();
        }

        public List<Asset> Assets(Account user)
        {
            var offices = OfficesOf(user.PhysicianId);
            return _portal.Assets.Where(x => offices.Contains(x.OfficeId) && !x.IsDeleted).ToList();
        }

        public Node<DocumentationTitleApi> Tutorials(Account user)
        {
            Node<DocumentationTitleApi> Node(DocumentationTitleApi title) => new Node<DocumentationTitleApi>
            {
                Source = title,
                Children = _portal.Tutorials.Where(x => x.ParentId == title.Id).OrderBy(x => x.Order).Select(Node).ToList()
            };
            var root = _portal.Tutorials.FirstOrDefault(x => x.ParentId == null) ?? throw new Refused(404, "Aucun tutoriel n'est disponible.");
            return Node(root);
        }

        #endregion

        #region Patients

        private Patient Pat(int? id) => _patients.FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// A patient of one of the physicians the account may act for.
        /// </summary>
        private Patient Mine(Account user, int? id)
        {
            var scope = Scope(user);
            return _relations.Any(x => x.PatientId == id && !x.IsDeleted && scope.Contains(x.PhysicianId)) ? Pat(id) : throw new Refused(404, "Patient introuvable.");
        }

        private Patient Keep(Account user, Patient patient, Patient old)
        {
            patient.Id = old?.Id ?? NextId();
            patient.PhoneNumbers = patient.PhoneNumbers ?? new ObservableCollection<PhoneNumber>();
            foreach (var phone in patient.PhoneNumbers)
            {
                phone.Id = phone.Id == 0 ? NextId() : phone.Id;
                phone.PatientId = patient.Id;
            }
            if (old != null)
                _patients.Remove(old);
            _patients.Add(Touch(patient, user));
            return patient;
        }

        /// <summary>
        /// Creates or replaces the relation of the patient with the physician it names (if in
        /// scope, else the account's own).
        /// </summary>
        private PhysicianPatientRelation Relate(Account user, Patient patient, PhysicianPatientRelation relation)
        {
            relation.PhysicianId = For(user, relation.PhysicianId);
            relation.PatientId = patient.Id;
            relation.Patient = null;
            relation.QueueFilters = relation.QueueFilters ?? new List<WeekDayFilter>();
            var old = _relations.FirstOrDefault(x => x.PatientId == patient.Id && x.PhysicianId == relation.PhysicianId);
            relation.Id = old?.Id ?? NextId();
            if (old != null)
                _relations.Remove(old);
            _relations.Add(Touch(relation, user));
            return relation;
        }

        private void Link(Account user, Patient patient, string physicianId)
        {
            if (!_relations.Any(x => x.PatientId == patient.Id && x.PhysicianId == physicianId && !x.IsDeleted))
                Relate(user, patient, new PhysicianPatientRelation { PhysicianId = physicianId });
        }

        public PatientSummary SavePatient(Account user, PatientEditModelApi model, bool isNew)
        {
            var patient = model.Patient;
            if (string.IsNullOrWhiteSpace(patient?.LastName) && string.IsNullOrWhiteSpace(patient?.FirstName))
                throw new Refused(400, "Veuillez saisir le nom du patient.");
            if (!string.IsNullOrEmpty(model.Mail))
                patient.MailAddress = model.Mail;
            Keep(user, patient, isNew ? null : Mine(user, patient.Id));
            Relate(user, patient, model.PhysicianPatientRelation ?? new PhysicianPatientRelation());
            if (isNew)
                Notify(user, user.PhysicianId, NotificationType.NewLocalPatient, "Nouveau patient", patient.ToString());
            return new PatientSummary(patient);
        }

        private PhysicianPatientRelation WithPatient(PhysicianPatientRelation relation)
        {
            relation.Patient = Pat(relation.PatientId);
            return relation;
        }

        /// <summary>
        /// The account's relations whose relation or patient changed after lmd.
        /// </summary>
        public List<PhysicianPatientRelation> Relations(Account user, DateTime lmd)
        {
            return _relations.Where(x => x.PhysicianId == user.PhysicianId && (x.LastModificationDate > lmd || Pat(x.PatientId)?.LastModificationDate > lmd)).Select(WithPatient).ToList();
        }

        public OfficePatients OfficePatients(Account user, DateTime patientLmd, DateTime relationLmd)
        {
            var scope = Scope(user);
            var relations = _relations.Where(x => scope.Contains(x.PhysicianId)).ToList();
            var ids = relations.Select(x => x.PatientId).ToHashSet();
            return new OfficePatients
            {
                PhysiciansInRelation = relations.Where(x => x.LastModificationDate > relationLmd).Select(WithPatient).ToList(),
                Patients = _patients.Where(x => ids.Contains(x.Id) && x.LastModificationDate > patientLmd).ToList()
            };
        }

        /// <summary>
        /// Patients from the practice software, for the physicians named. An update finds each
        /// patient by id, else by the software's reference.
        /// </summary>
        public string Bulk(Account user, BulkPatientModel model, bool update)
        {
            var physicians = (model.Physicians ?? Enumerable.Empty<string>()).Select(x => For(user, x)).DefaultIfEmpty(user.PhysicianId).Distinct().ToList();
            var count = 0;
            foreach (var item in model.Patients ?? Enumerable.Empty<PatientAdminCreation>())
            {
                var patient = item.Patient;
                var old = update ? Pat(patient.Id) ?? _patients.FirstOrDefault(x => !string.IsNullOrEmpty(patient.LocalRef) && x.LocalRef == patient.LocalRef && _relations.Any(r => r.PatientId == x.Id && physicians.Contains(r.PhysicianId))) : null;
                if (update && old == null)
                    continue;
                Keep(user, patient, old);
                foreach (var physician in physicians)
                {
                    var relation = _relations.FirstOrDefault(x => x.PatientId == patient.Id && x.PhysicianId == physician) ?? new PhysicianPatientRelation { PhysicianId = physician };
                    relation.LocalRef = patient.LocalRef;
                    relation.Motive = item.Motive;
                    relation.LocalModificationDateTime = item.LocalModificationDateTime;
                    Relate(user, patient, relation);
                }
                count++;
            }
            return update ? $"{count} patient(s) mis à jour" : $"{count} patient(s) créé(s)";
        }

        public static bool IsMobile(PhoneNumber phone)
        {
            return phone.PhoneNumberType == PhoneNumberType.Mobile || (phone.Phone != null && phone.Phone.IsMobilePhone());
        }

        /// <summary>
        /// The patients of the account (or of its office), with an appointment between start and
        /// end when asked.
        /// </summary>
        public List<Patient> SmsPatients(Account user, bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end)
        {
            var physicians = isOffice ? Scope(user) : new HashSet<string> { user.PhysicianId };
            var from = start ?? Now;
            var to = end ?? DateTime.MaxValue;
            return _relations.Where(x => !x.IsDeleted && physicians.Contains(x.PhysicianId)).Select(x => Pat(x.PatientId)).Distinct()
                .Where(p => p != null && !p.IsDeleted && (!withComingAppointment || _appointments.Any(a => a.PatientId == p.Id && physicians.Contains(a.PhysicianId) && Booked(a) && a.StartDateTime >= from && a.StartDateTime <= to)))
                .ToList();
        }

        /// <summary>
        /// Writes the patient's coming appointments into the outbox for their mail.
        /// </summary>
        public string SendSummary(Account user, PatientReminderModel model)
        {
            var patient = Mine(user, model.Id);
            var mail = string.IsNullOrWhiteSpace(model.SendToMail) ? patient.MailAddress : model.SendToMail;
            if (string.IsNullOrWhiteSpace(mail))
                throw new Refused(400, "Ce patient n'a pas d'adresse e-mail.");
            var ids = _patients.Where(x => x.Id == patient.Id || model.IncludeChildren && x.ParentId == patient.Id).Select(x => x.Id).ToList();
            var physicians = model.IncludeOfficeAppointments ? Scope(user) : new HashSet<string> { user.PhysicianId };
            var now = Now;
            var lines = _appointments.Where(x => ids.Contains(x.PatientId ?? 0) && physicians.Contains(x.PhysicianId) && Booked(x) && x.StartDateTime >= now).OrderBy(x => x.StartDateTime)
                .Select(x => x.StartDateTime.ToString("dddd d MMMM yyyy 'à' HH:mm", Fr)
                             + (model.ShowDuration ? $" ({(x.EndDateTime - x.StartDateTime).TotalMinutes} min)" : "")
                             + (model.IncludeAssets && x.Assets.Any() ? " - " + string.Join(", ", x.Assets.Select(a => _portal.Assets.FirstOrDefault(y => y.Id == a.AssetId)?.Name)) : ""));
            _mails.Add($"À : {mail}{(model.SetAsCopy ? "\nCopie : praticien" : "")}\nVos prochains rendez-vous :\n{string.Join("\n", lines)}\n{model.MailSignature}");
            Notify(user, user.PhysicianId, NotificationType.MailSummary, "Récapitulatif envoyé", $"Récapitulatif envoyé à {mail}");
            return $"Le récapitulatif a été envoyé à {mail}.";
        }

        public bool SmsTrace(Account user, SmsBulkLog trace)
        {
            trace.PhysicianId = trace.PhysicianId ?? user.PhysicianId;
            _smsTraces.Add(trace);
            Notify(user, user.PhysicianId, trace.HasError ? NotificationType.SmsNotSent : NotificationType.SmsReminderLaunched,
                trace.HasError ? "SMS non envoyés" : "SMS envoyés", trace.Message ?? $"{trace.SmsSent} SMS envoyés");
            return true;
        }

        #endregion

        #region Notes and notifications

        public List<NoteApi> Notes(Account user, DateTime lmd)
        {
            var scope = Scope(user);
            return _notes.Where(x => scope.Contains(x.PhysicianId) && x.LastModificationDate > lmd).ToList();
        }

        private NoteApi Note(Account user, int id)
        {
            var scope = Scope(user);
            return _notes.FirstOrDefault(x => x.Id == id && !x.IsDeleted && scope.Contains(x.PhysicianId)) ?? throw new Refused(404, "Note introuvable.");
        }

        private static void Style(NoteApi note, int[] icons)
        {
            note.Color = (SlotColor?)note.SelectedColor;
            note.Icons = (icons ?? new int[0]).Aggregate(0, (x, y) => x | y);
        }

        /// <summary>
        /// For the office, the note goes to the physician it names.
        /// </summary>
        public void CreateNote(Account user, NoteApi note, bool isOffice)
        {
            note.Id = NextId();
            note.PhysicianId = isOffice ? For(user, note.PhysicianId) : user.PhysicianId;
            note.CreationDate = Now;
            Style(note, note.SelectedIcons);
            _notes.Add(Touch(note, user));
        }

        /// <summary>
        /// An appointment's note is its description.
        /// </summary>
        public void UpdateNote(Account user, EditNoteApi model)
        {
            if (model.IsAppointment)
            {
                var appointment = Appt(user, model.Note.Id);
                appointment.Description = model.Note.Message;
                Touch(appointment, user);
                return;
            }
            var old = Note(user, model.Note.Id);
            var note = model.Note;
            note.PhysicianId = old.PhysicianId;
            note.CreationDate = old.CreationDate;
            Style(note, model.Icons);
            _notes[_notes.IndexOf(old)] = Touch(note, user);
        }

        public void DeleteNote(Account user, int id, bool isAppointment)
        {
            if (isAppointment)
            {
                var appointment = Appt(user, id);
                appointment.Description = null;
                Touch(appointment, user);
                return;
            }
            var note = Note(user, id);
            note.IsDeleted = true;
            Touch(note, user);
        }

        public List<NotificationModel> Notifications(Account user, DateTime lmd)
        {
            var scope = Scope(user);
            return _notifications.Where(x => scope.Contains(x.PhysicianId) && x.LastModificationDate > lmd).ToList();
        }

        public void ReadAll(Account user)
        {
            foreach (var notification in _notifications.Where(x => x.PhysicianId == user.PhysicianId && !x.IsRead))
            {
                notification.IsRead = true;
                notification.ReadingDate = Now;
                Touch(notification, user);
            }
        }

        #endregion

        #region Documents, data files, push tokens

        /// <summary>
        /// The sections of an upload: the unnamed JSON part and the file.
        /// </summary>
        public static async Task<(string Json, string Name, string Type, byte[] Data)> Multipart(HttpContext c)
        {
            var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(c.Request.ContentType).Boundary).Value;
            var reader = new MultipartReader(boundary, c.Request.Body);
            (string Json, string Name, string Type, byte[] Data) result = default;
            for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
            {
                var bytes = new MemoryStream();
                await section.Body.CopyToAsync(bytes);
                var file = section.AsFileSection();
                if (file == null)
                    result.Json = Encoding.UTF8.GetString(bytes.ToArray());
                else
                    (result.Name, result.Type, result.Data) = (file.FileName, section.ContentType, bytes.ToArray());
            }
            return result.Data != null ? result : throw new Refused(400, "Aucun fichier n'a été reçu.");
        }

        public List<PhysicianFile> Documents(Account user, DateTime lmd)
        {
            return _documents.Where(x => x.PhysicianId == user.PhysicianId && x.LastModificationDate > lmd).ToList();
        }

        private PhysicianFile Document(Account user, int id)
        {
            var scope = Scope(user);
            return _documents.FirstOrDefault(x => x.Id == id && !x.IsDeleted && scope.Contains(x.PhysicianId)) ?? throw new Refused(404, "Document introuvable.");
        }

        public ApiFileInfo Upload(Account user, (string Json, string Name, string Type, byte[] Data) upload)
        {
            var info = JsonConvert.DeserializeObject<UploadFile>(upload.Json ?? "{}") ?? new UploadFile();
            var document = new PhysicianFile(info)
            {
                Id = NextId(), CreationDate = Now, FileName = upload.Name, ContentType = upload.Type, Size = upload.Data.Length, From = NotificationAuthor.Physician,
                FileType = FileTypes.TryGetValue(Path.GetExtension(upload.Name ?? ""), out var type) ? type : FileType.Unknow, PhysicianId = user.PhysicianId
            };
            _documents.Add(Touch(document, user));
            _blobs[document.Id] = upload.Data;
            Notify(user, user.PhysicianId, NotificationType.NewFile, "Nouveau document", document.Title ?? document.FileName);
            return new ApiFileInfo { Id = document.Id };
        }

        public void UpdateDocument(Account user, PhysicianFile model)
        {
            var document = Document(user, model.Id);
            document.Title = model.Title;
            document.Note = model.Note;
            document.PatientNote = model.PatientNote;
            document.PatientId = model.PatientId;
            document.IsVisibleForPatient = model.IsVisibleForPatient;
            Touch(document, user);
        }

        public bool DeleteDocuments(Account user, IEnumerable<int> ids)
        {
            foreach (var document in ids.Select(x => Document(user, x)).ToList())
            {
                document.IsDeleted = true;
                _blobs.Remove(document.Id);
                Touch(document, user);
                Notify(user, document.PhysicianId, NotificationType.FileDeleted, "Document supprimé", document.Title ?? document.FileName);
            }
            return true;
        }

        public IResult Download(Account user, int id)
        {
            var document = Document(user, id);
            return Results.File(_blobs[id], document.ContentType ?? "application/octet-stream", document.FileName);
        }

        /// <summary>
        /// A data file of the practice software, one of a batch the desktop sends.
        /// </summary>
        public ApiFileInfo DataFile(Account user, (string Json, string Name, string Type, byte[] Data) upload)
        {
            var id = NextId();
            _dataFiles.Add((id, user.PhysicianId, JsonConvert.DeserializeObject<DataFileModel>(upload.Json ?? "{}"), upload.Name, upload.Data));
            return new ApiFileInfo { Id = id };
        }

        public bool PushToken(Account user, PushTokenModel model)
        {
            if (string.IsNullOrEmpty(model.Token))
                throw new Refused(400, "Le jeton de notification est vide.");
            _pushTokens[model.Token] = (user.PhysicianId, model);
            return true;
        }

        public bool DeletePushToken(Account user, string token)
        {
            return token != null && _pushTokens.TryGetValue(token, out var known) && known.PhysicianId == user.PhysicianId && _pushTokens.Remove(token);
        }

        #endregion
    }
}
