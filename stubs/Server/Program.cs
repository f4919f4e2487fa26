// Stand-in for the appointments server the app talks to (the token endpoint and the REST API under
// /api), which cannot be had here. It keeps accounts, offices, patients, appointments, documents...
// in memory and answers from what it holds; it starts empty, or with --seed file.json holding what
// only the web portal would create. It listens on 127.0.0.1 only:
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--seed stubs/Server/seed.json]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using LannoTix.Models.Api.Bulk;
using LannoTix.Models.Db;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LannoTix.Server
{
    public static class Program
    {
        /// <summary>
        /// Dates go out as the app's models hold them, without offset.
        /// </summary>
        private static readonly JsonSerializerSettings Wire = new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server on the loopback port of --urls (0 takes a free one), holding --seed's data.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            // The app's models read the clock through the container.
            if (MobileUnity.Resolve<IDateTimeService>() == null)
                MobileUnity.RegisterType<IDateTimeService, DateTimeService>();
            var builder = WebApplication.CreateBuilder(args);
            var port = new Uri((builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0]).Port;
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.AspNetCore.Server.Kestrel", LogLevel.Error);
            var s = new Store(builder.Configuration["seed"]);
            builder.Services.AddSingleton(s); // for an in-process host to read what it holds
            var app = builder.Build();

            // One request at a time over the store; refusals become {"Message": ...}.
            var gate = new SemaphoreSlim(1);
            app.Use(async (c, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(c);
                }
                catch (Refused e)
                {
                    c.Response.StatusCode = e.Code;
                    c.Response.ContentType = "application/json";
                    await c.Response.WriteAsync(JsonConvert.SerializeObject(new ErrorModel { Message = e.Message }));
                }
                finally
                {
                    gate.Release();
                }
            });

            // Anonymous
            app.MapPost("/token", async Task<IResult> (HttpContext c) => Json(s.SignIn(await Body<ApiCredentials>(c))));
            app.MapPost("/api/account", async Task<IResult> (HttpContext c) => s.CreateAccount(JObject.Parse(await Text(c))));
            app.MapPost("/api/contact", async Task<IResult> (HttpContext c) => s.Contact(await Body<ContactApiModel>(c)));
            app.MapPost("/api/error", async Task<IResult> (HttpContext c) => s.Error(await Body<MobileExceptionReport>(c)));
            app.MapGet("/api/Version", (int type, string version = null) => Json(s.Versions(type, version)));

            // Account, office and what the portal sets up
            app.MapGet("/api/Token", (HttpContext c) => Json(s.TokenInfo(c, null)));
            app.MapPost("/api/Token", async Task<IResult> (HttpContext c) => Json(s.TokenInfo(c, await Body<AuthPayload>(c))));
            app.MapGet("/api/Office", (HttpContext c) => Json(s.Office(s.Me(c))));
            app.MapGet("/api/Office/Shared", (HttpContext c) => Json(s.Shared(s.Me(c))));
            app.MapGet("/api/Parameters", (HttpContext c, string lmd = null) => s.Parameters(s.Me(c), D(lmd)) is PhysicianParameters p ? Json(p) : Results.StatusCode(304));
            app.MapGet("/api/Motive", (HttpContext c) => Json(s.Motives(s.Me(c))));
            app.MapGet("/api/Asset", (HttpContext c) => Json(s.Assets(s.Me(c))));
            app.MapGet("/api/Tutorial", (HttpContext c) => Json(s.Tutorials(s.Me(c))));

            // Agenda
            app.MapGet("/api/WeekType", (HttpContext c, string userId = null) => Json(s.WeekTypes(s.Me(c), userId)));
            app.MapPost("/api/WeekType", async (HttpContext c, bool isOffice = false) => Done(await Body<AssignConfigurationModel>(c), m => s.AssignWeek(s.Me(c), m, isOffice)));
            app.MapPost("/api/NewSlot", async (HttpContext c, bool isOffice = false) => Done(await Body<NewSlotModel>(c), m => s.NewSlot(s.Me(c), m, isOffice)));
            app.MapGet("/api/Appointment", (HttpContext c, string lmd = null) => Json(s.Appointments(s.Me(c), D(lmd))));
            app.MapPost("/api/Appointment", async Task<IResult> (HttpContext c) => Json(s.New(s.Me(c), await Body<NewRdvModel>(c))));
            app.MapPut("/api/Appointment", async Task<IResult> (HttpContext c) => Json(s.Edit(s.Me(c), await Body<EditRdvModel>(c))));
            app.MapGet("/api/AppointmentCheck", (HttpContext c, string start, double duration, int count, string userId = null, int id = 0) => Json(s.Check(s.Me(c), D(start), duration, count, userId, id)));
            app.MapGet("/api/AppointmentMoveCheck", (HttpContext c, int id, string start, int duration) => Json(s.MoveCheck(s.Me(c), id, D(start), duration)));
            app.MapPost("/api/SmsOffice", async Task<IResult> (HttpContext c) => Json(s.SmsForOffice(s.Me(c), await Body<SmsOfficeModel>(c))));
            app.MapGet("/api/SmsOffice", (HttpContext c, string date, string physicianId = null, bool includeCancelled = false) => Json(s.SmsForDay(s.Me(c), D(date), physicianId, includeCancelled)));
            app.MapGet("/api/SmsSummary", (HttpContext c, string date, int criteria, string physicianId = null) => Json(s.SmsSummary(s.Me(c), D(date), physicianId, (AppointmentSummaryCriteria)criteria)));

            // Patients
            app.MapPost("/api/Patient", async Task<IResult> (HttpContext c) => Json(s.SavePatient(s.Me(c), await Body<PatientEditModelApi>(c), true)));
            app.MapPut("/api/Patient", async Task<IResult> (HttpContext c) => Json(s.SavePatient(s.Me(c), await Body<PatientEditModelApi>(c), false)));
            app.MapGet("/api/PatientRelation", (HttpContext c, string lmd = null) => Json(s.Relations(s.Me(c), D(lmd))));
            app.MapGet("/api/OfficePatient", (HttpContext c, string lmdPatient = null, string lmdRelation = null) => Json(s.OfficePatients(s.Me(c), D(lmdPatient), D(lmdRelation))));
            app.MapPost("/api/PatientBulk", async Task<IResult> (HttpContext c) => Json(s.Bulk(s.Me(c), await Body<BulkPatientModel>(c), false)));
            app.MapPut("/api/PatientBulk", async Task<IResult> (HttpContext c) => Json(s.Bulk(s.Me(c), await Body<BulkPatientModel>(c), true)));
            app.MapPost("/api/PatientSummary", async Task<IResult> (HttpContext c) => Json(s.SendSummary(s.Me(c), await Body<PatientReminderModel>(c))));
            app.MapGet("/api/PatientSms/Summary", (HttpContext c, bool isOffice, bool withComingAppointment, string start = null, string end = null) =>
            {
                var patients = s.SmsPatients(s.Me(c), isOffice, withComingAppointment, start == null ? (DateTime?)null : D(start), end == null ? (DateTime?)null : D(end));
                return Json(new PatientsSmsModel { PatientsCount = patients.Count, PatientsWithMobile = patients.Count(x => x.PhoneNumbers.Any(Store.IsMobile)) });
            });
            app.MapGet("/api/PatientSms", (HttpContext c, bool isOffice, bool withComingAppointment, string start = null, string end = null) =>
                Json(s.SmsPatients(s.Me(c), isOffice, withComingAppointment, start == null ? (DateTime?)null : D(start), end == null ? (DateTime?)null : D(end)).Select(x => new PatientPhone { PhoneNumbers = x.PhoneNumbers.ToList() })));
            app.MapPost("/api/SmsTrace", async Task<IResult> (HttpContext c) => Json(s.SmsTrace(s.Me(c), await Body<SmsBulkLog>(c))));

            // Notes and notifications
            app.MapGet("/api/Note", (HttpContext c, string lmd = null) => Json(s.Notes(s.Me(c), D(lmd))));
            app.MapPost("/api/Note", async (HttpContext c, bool isOffice = false) => Done(await Body<NoteApi>(c), m => s.CreateNote(s.Me(c), m, isOffice)));
            app.MapPut("/api/Note", async Task<IResult> (HttpContext c) => Done(await Body<EditNoteApi>(c), m => s.UpdateNote(s.Me(c), m)));
            app.MapDelete("/api/Note/{id:int}", (HttpContext c, int id, bool isAppointment = false) => Done(() => s.DeleteNote(s.Me(c), id, isAppointment)));
            app.MapGet("/api/Notification", (HttpContext c, string lmd = null) => Json(s.Notifications(s.Me(c), D(lmd))));
            app.MapPost("/api/Notification/ReadAll", (HttpContext c) => Done(() => s.ReadAll(s.Me(c))));

            // Documents, data files, push tokens
            app.MapGet("/api/Document", (HttpContext c, string lmd = null) => Json(s.Documents(s.Me(c), D(lmd))));
            app.MapPost("/api/Document", async Task<IResult> (HttpContext c) => Json(s.Upload(s.Me(c), await Store.Multipart(c))));
            app.MapPut("/api/Document", async Task<IResult> (HttpContext c) => Done(await Body<PhysicianFile>(c), m => s.UpdateDocument(s.Me(c), m)));
            app.MapDelete("/api/Document", (HttpContext c) => Json(s.DeleteDocuments(s.Me(c), c.Request.Query["ids"].Select(x => int.Parse(x)))));
            app.MapGet("/api/Document/{id:int}/File", (HttpContext c, int id) => s.Download(s.Me(c), id));
            app.MapPost("/api/Bridge/DataFile", async Task<IResult> (HttpContext c) => Json(s.DataFile(s.Me(c), await Store.Multipart(c))));
            app.MapPost("/api/PushToken", async Task<IResult> (HttpContext c) => Json(s.PushToken(s.Me(c), await Body<PushTokenModel>(c))));
            app.MapDelete("/api/PushToken", (HttpContext c, string token = null) => Json(s.DeletePushToken(s.Me(c), token)));
            return app;
        }

        private static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value, Wire), "application/json");
        }

        private static IResult Done(Action action)
        {
            action();
            return Results.Ok();
        }

        private static IResult Done<T>(T body, Action<T> action)
        {
            action(body);
            return Results.Ok();
        }

        private static async Task<string> Text(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
                return await reader.ReadToEndAsync();
        }

        private static async Task<T> Body<T>(HttpContext c)
        {
            return Read<T>(await Text(c));
        }

        /// <summary>
        /// Some models only have constructors taking view models: those are filled without one.
        /// </summary>
        private static T Read<T>(string json)
        {
            var value = typeof(T).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<T>() : (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            try
            {
                JsonConvert.PopulateObject(json, value, Wire);
            }
            catch (JsonException)
            {
                throw new Refused(400, "Requête invalide.");
            }
            return value;
        }

        /// <summary>
        /// A date of the query string; none is the beginning of time.
        /// </summary>
        private static DateTime D(string value)
        {
            return string.IsNullOrEmpty(value) ? default(DateTime) : DateTimeOffset.Parse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal).DateTime;
        }
    }

    /// <summary>
    /// A request the server turns down, with the status and the French text the app shows.
    /// </summary>
    public class Refused : Exception
    {
        public Refused(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}
