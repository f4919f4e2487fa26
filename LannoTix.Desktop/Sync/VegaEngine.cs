/*
 * Every read goes through Query, which opens a new ODBC connection for each call and binds its
 * values to the "?" markers in order. Get converts each column and turns NULL into the type's
 * default. GetPatientDebts combines several of these reads: prescriptions for missing quotes,
 * invoice lines for unit prices, unbilled sessions priced by Price, and appointments, each grouped
 * by patient. It keeps only the patients who have something to bill. The upload lists come from
 * the folder holding the database file named in the connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LannoTix.Interfaces.Sync;
using LannoTix.Models.Bridge;
using LannoTix.Models.Db;
using LannoTix.Models.Sync;
using LannoTix.Models.Vega;
using DbType = LannoTix.Models.Bridge.DbType;

namespace LannoTix.Desktop.Sync
{
    /// <summary>
    /// Reads the Vega database through ODBC: practitioners (PS), patients (BENEF), prescriptions (ORDO),
    /// appointments (RDV), sessions (SEANCE, not billed while NumFse is null) and invoice lines (FACTURE).
    /// </summary>
    public class VegaEngine : IEngine
    {
        /// <summary>
        /// Every appointment query excludes appointments with this status.
        /// </summary>
        private const int CancelledStatus = 1;
        /// <summary>
        /// The text ends with "&lt;&gt; ?", so the first value passed to Query must be
        /// CancelledStatus. Callers add further conditions with AND.
        /// </summary>
        private const string AppointmentColumns = "SELECT r.IdRdv, r.RefPs, r.RefBenef, r.NumOrdo, r.Debut, r.Fin, r.Objet, r.JourneeEntiere, r.Statut FROM RDV r WHERE r.Statut <> ?";

        private readonly DbConnectionInfo _connectionInfo;
        /// <summary>
        /// Price fills this during GetPatientDebts, which clears it first.
        /// </summary>
        private readonly StringBuilder _errors = new StringBuilder();

        public VegaEngine(DbConnectionInfo connectionInfo)
        {
            _connectionInfo = connectionInfo;
        }

        public SoftwareSource SoftwareSource => SoftwareSource.Vega;

        /// <summary>
        /// What the last GetPatientDebts could not price, one line each.
        /// </summary>
        public string Errors => _errors.ToString();

        public bool HasErrors => _errors.Length > 0;

        public bool CanReadPatientData(out string error)
        {
            try
            {
                // Each row maps to 0, because only whether the query throws matters. The
                // exception's message becomes error.
                Query("SELECT COUNT(*) FROM BENEF", r => 0);
                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }

        public List<Patient> GetPatients(DateTime? lastModification)
        {
            const string sql = "SELECT RefBenef, Nom, Prenom, DateNaissance, Sexe, Adresse, CodePostal, Ville, Mail, Telephone, Portable, DateModif FROM BENEF";
            // With a date, only rows modified strictly after it are returned; null returns every
            // patient.
            return lastModification == null
                ? Query(sql, ToPatient)
                : Query(sql + " WHERE DateModif > ?", ToPatient, lastModification.Value);
        }

        public List<LocalPhysician> GetPhysicians()
        {
            return Query("SELECT RefPs, RefPsId, Nom, Prenom, NomCourt, Remplacant FROM PS", r => new LocalPhysician
            {
                RefPS = Get<string>(r, "RefPs"),
                RefPSId = Get<int>(r, "RefPsId"),
                LastName = Get<string>(r, "Nom"),
                FirstName = Get<string>(r, "Prenom"),
                ShortName = Get<string>(r, "NomCourt"),
                IsReplacing = Get<bool>(r, "Remplacant")
            });
        }

        /// <summary>
        /// Past appointments, not cancelled, that no session points to.
        /// </summary>
        public List<VegaAppointment> AppointmentWithoutSession()
        {
            // Values bind in order: CancelledStatus to the Statut marker, then the current time to
            // r.Fin. An appointment that ends exactly now therefore counts as past.
            return Query(AppointmentColumns + " AND r.Fin <= ? AND NOT EXISTS (SELECT 1 FROM SEANCE s WHERE s.IdRdv = r.IdRdv)",
                ToAppointment, CancelledStatus, DateTime.Now);
        }

        /// <summary>
        /// One entry per patient with sessions not billed or past appointments without a session. A session is
        /// priced at its coefficient times the latest unit price (PrixBase) invoiced for its code, plus the
        /// travel, night (MN) and Sunday (MD) lines and its supplement.
        /// </summary>
        public List<PatientDebts> GetPatientDebts()
        {
            _errors.Clear();
            var now = DateTime.Now;
            // ToDictionary throws if two prescriptions share a NumOrdo.
            var treatments = Query("SELECT NumOrdo, Cotation FROM ORDO", r => new VegaTreatment { NumOrdo = Get<string>(r, "NumOrdo"), CotationQuote = Get<string>(r, "Cotation") })
                .ToDictionary(x => x.NumOrdo);
            var unitPrices = new Dictionary<string, int>();
            // Lines are sorted by session date and each one overwrites the last, so each code
            // keeps the price from its most recent invoiced session.
            foreach (var line in Query("SELECT f.CodeActe, f.PrixBase FROM FACTURE f JOIN SEANCE s ON s.NumSeance = f.NumSeance ORDER BY s.DateSeance",
                         r => new VegaInvoice { TreatmentCode = Get<string>(r, "CodeActe"), BasePrice = Get<int>(r, "PrixBase") }))
                unitPrices[line.TreatmentCode] = line.BasePrice;

            // ToLookup runs at once, so every session is priced here and all of Price's error
            // lines are written before the patient loop.
            var sessions = Query("SELECT NumSeance, RefPs, RefBenef, NumOrdo, CodeActe, Coefficient, WeekEnd, Nuit, Supplement, Commentaire, DateSeance FROM SEANCE WHERE NumFse IS NULL",
                r => new VegaSession
                {
                    NumSeance2 = Get<string>(r, "NumSeance"),
                    RefPs = Get<string>(r, "RefPs"),
                    RefBenef = Get<string>(r, "RefBenef"),
                    NumOrdo = Get<string>(r, "NumOrdo"),
                    TreatmentCode = Get<string>(r, "CodeActe"),
                    TreatmentCoefficient = Get<double>(r, "Coefficient"),
                    IsWeekend = Get<bool>(r, "WeekEnd"),
                    IsAtNight = Get<bool>(r, "Nuit"),
                    Extra = Get<int>(r, "Supplement"),
                    Comment = Get<string>(r, "Commentaire"),
                    Date = Get<DateTime>(r, "DateSeance")
                }).ToLookup(x => x.RefBenef, x => Price(x, treatments, unitPrices));
            var toBill = AppointmentWithoutSession().ToLookup(x => x.RefBenef);
            // Each start time is rebuilt as date plus time of day, to find the next and the last
            // appointment.
            var appointments = Query(AppointmentColumns, ToAppointment, CancelledStatus).ToLookup(x => x.RefBenef, x => x.Date + x.Start);

            var debts = new List<PatientDebts>();
            foreach (var patient in GetPatients(null))
            {
                // The lookup gives an empty sequence, never null, for a patient with no entries.
                var prices = sessions[patient.LocalRef].ToList();
                var appointmentsToBill = toBill[patient.LocalRef].ToList();
                if (!prices.Any() && !appointmentsToBill.Any())
                    continue;

                // DefaultIfEmpty turns an empty set into DateTime's default, which the checks
                // below read as "none". With no future appointment, next stays default and
                // IsPastAppointment is true. NextOrLastAppointmentDate then falls back to the last
                // past appointment, or to null when there is none.
                var next = appointments[patient.LocalRef].Where(x => x > now).DefaultIfEmpty().Min();
                var last = appointments[patient.LocalRef].Where(x => x <= now).DefaultIfEmpty().Max();
                var total = new SessionPrice(prices);
                // The count adds unbilled sessions to past appointments without a session: 2
                // sessions and 1 appointment give 3. RefPs lists each practitioner once across
                // both.
                debts.Add(new PatientDebts
                {
                    Patient = patient,
                    SessionsToBill = prices,
                    AppointmentsToBill = appointmentsToBill,
                    AppointmentsToBillCount = prices.Count + appointmentsToBill.Count,
                    RefPs = prices.Select(x => x.RefPs).Concat(appointmentsToBill.Select(x => x.RefPs)).Distinct().ToList(),
                    LastSession = total.Date,
                    NextOrLastAppointmentDate = next != default ? next : last != default ? last : (DateTime?) null,
                    IsPastAppointment = next == default,
                    TotalSessions = total
                });
            }

            return debts;
        }

        public IReadOnlyList<string> GetDirectoriesToUpload()
        {
            var directory = DataDirectory();
            // When the connection string names no database file, there is no directory and the
            // list is empty.
            return directory == null ? new string[0] : Directory.GetDirectories(directory);
        }

        /// <summary>
        /// The files of the database's folder, which is the software's data folder.
        /// </summary>
        public IEnumerable<string> GetFilesToUpload()
        {
            var directory = DataDirectory();
            return directory == null ? new string[0] : Directory.GetFiles(directory);
        }

        public bool HasFiles()
        {
            return GetFilesToUpload().Any() || GetDirectoriesToUpload().Any();
        }

        private SessionPrice Price(VegaSession session, Dictionary<string, VegaTreatment> treatments, Dictionary<string, int> unitPrices)
        {
            // A session takes its prescription's quote only when it has no code and the
            // prescription is found.
            if (string.IsNullOrEmpty(session.TreatmentCode) && session.NumOrdo != null && treatments.TryGetValue(session.NumOrdo, out var treatment))
            {
                // The prescription's quote, e.g. "AMK 7.5", stands for a session entered without one.
                var quote = treatment.CotationQuote.Split(' ');
                // "AMK 7.5" gives code AMK and coefficient 7.5. The invariant culture makes the
                // dot the decimal separator.
                session.TreatmentCode = quote[0];
                session.TreatmentCoefficient = double.Parse(quote[1], CultureInfo.InvariantCulture);
            }

            // A missing code or unit price adds one line to _errors and counts as 0, so the
            // session still gets a partial total. Math.Round rounds halves to even: unit 303 times
            // 1.5 is 454.5, stored as 454.
            int Amount(string code, double coefficient)
            {
                if (code != null && unitPrices.TryGetValue(code, out var unit))
                    return (int) Math.Round(unit * coefficient);
                _errors.AppendLine($"Séance {session.NumSeance2} : pas de tarif pour {code ?? "(sans cotation)"}");
                return 0;
            }

            var price = session.ToSessionPrice();
            price.StandardPrice = Amount(price.Type, price.Coefficient);
            // Travel is priced once at its own code's unit price, and is 0 when the session has no
            // travel type.
            price.TravelPrice = price.TravelType == null ? 0 : Amount(price.TravelType, 1);
            // The night flag adds one MN unit and the weekend flag one MD unit; a session with
            // both flags gets both.
            price.BonusPrice = (price.IsAtNight ? Amount("MN", 1) : 0) + (price.IsWeekend ? Amount("MD", 1) : 0);
            // For example, standard 2250, travel 250, no bonus and Extra 100 give a total of 2600.
            price.Total = price.StandardPrice + price.TravelPrice + price.BonusPrice + session.Extra;
            return price;
        }

        private string DataDirectory()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionInfo.ConnectionString };
            // Connection string keys are matched without regard to case, and Database is tried
            // before Dbq. A relative file path resolves against the current directory.
            return builder.TryGetValue("Database", out var file) || builder.TryGetValue("Dbq", out file)
                ? Path.GetDirectoryName(Path.GetFullPath((string) file))
                : null;
        }

        private List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] values)
        {
            // Only an ODBC connection can be read; any other type throws before connecting.
            if (_connectionInfo.DbType != DbType.Odbc)
                throw new PlatformNotSupportedException("OLE DB n'existe que sous Windows : la base doit être lue par ODBC.");

            using (var connection = new OdbcConnection(_connectionInfo.ConnectionString))
            using (var command = new OdbcCommand(sql, connection))
            {
                foreach (var value in values)
                    command.Parameters.AddWithValue("?", value);
                connection.Open();
                // All rows are read into a list before the connection closes, so map must copy out
                // everything it needs from the record.
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<T>();
                    while (reader.Read())
                        rows.Add(map(reader));
                    return rows;
                }
            }
        }

        private static T Get<T>(IDataRecord record, string column)
        {
            var value = record[column];
            // Convert.ChangeType needs the underlying type of a nullable, so DateTime? converts as
            // DateTime. For example, an integer 1 read as bool gives true.
            return value is DBNull ? default : (T) Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }

        private static VegaAppointment ToAppointment(IDataRecord r)
        {
            var start = Get<DateTime>(r, "Debut");
            // Debut supplies both the date and the start time. End keeps only Fin's time of day,
            // and Fin's date is dropped.
            return new VegaAppointment
            {
                IdRdv = Get<string>(r, "IdRdv"),
                RefPs = Get<string>(r, "RefPs"),
                RefBenef = Get<string>(r, "RefBenef"),
                NumOrdo = Get<string>(r, "NumOrdo"),
                Date = start.Date,
                Start = start.TimeOfDay,
                End = Get<DateTime>(r, "Fin").TimeOfDay,
                Subject = Get<string>(r, "Objet"),
                IsWholeDay = Get<bool>(r, "JourneeEntiere"),
                Status = Get<int>(r, "Statut")
            };
        }

        private static Patient ToPatient(IDataRecord r)
        {
            // Sexe "M" gives true, any other value gives false, and NULL gives null.
            var sex = Get<string>(r, "Sexe");
            var patient = new Patient
            {
                LocalRef = Get<string>(r, "RefBenef"),
                LastName = Get<string>(r, "Nom"),
                FirstName = Get<string>(r, "Prenom"),
                BirthDate = Get<DateTime?>(r, "DateNaissance"),
                IsGenderMale = sex == null ? (bool?) null : sex == "M",
                Address = Get<string>(r, "Adresse"),
                Zipcode = Get<string>(r, "CodePostal"),
                City = Get<string>(r, "Ville"),
                MailAddress = Get<string>(r, "Mail"),
                LocalModificationDateTime = Get<DateTime?>(r, "DateModif")
            };
            // Blank or missing numbers are skipped, so a patient may have no number, one, or both.
            foreach (var (column, type) in new[] { ("Telephone", PhoneNumberType.House), ("Portable", PhoneNumberType.Mobile) })
            {
                var phone = Get<string>(r, column);
                if (!string.IsNullOrWhiteSpace(phone))
                    patient.PhoneNumbers.Add(new PhoneNumber { Phone = phone, PhoneNumberType = type });
            }
            return patient;
        }
    }
}
