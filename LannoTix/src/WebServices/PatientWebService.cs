/*
 * Sends patient data to the server, one patient at a time on PatientEndPoint or in bulk on
 * BulkEndPoint, and reads relation changes since given dates. Create and Update take the same
 * model and answer a PatientSummary; they differ only in verb, POST or PUT. The bulk calls answer
 * a string. Relations and summaries use their own paths, written inline beside the two constants.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Bulk;
using LannoTix.Models.Api.PatientModels;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    public class PatientWebService : WebServiceBase, IPatientWebService
    {
        private const string PatientEndPoint = "/api/Patient";
        private const string BulkEndPoint = "/api/PatientBulk";

        public PatientWebService(IRestService restService) : base(restService)
        { }

        public Task<PatientSummary> Create(PatientEditModelApi model)
        {
            return Call(Client.PostJson<PatientSummary>(PatientEndPoint, model, true));
        }

        public Task<PatientSummary> Update(PatientEditModelApi model)
        {
            return Call(Client.PutJson<PatientSummary>(PatientEndPoint, model, true));
        }

        public Task<IEnumerable<PhysicianPatientRelation>> LastRelations(DateTime lastUpdate)
        {
            return Call(Client.Get<IEnumerable<PhysicianPatientRelation>>($"/api/PatientRelation?lmd={ToQuery(lastUpdate)}", true));
        }

        public Task<OfficePatients> LastOfficeRelations(DateTime lastPatientUpdate, DateTime lastRelationUpdate)
        {
            // Patients and relations each keep their own change date, so the office call sends
            // both, each through ToQuery.
            return Call(Client.Get<OfficePatients>($"/api/OfficePatient?lmdPatient={ToQuery(lastPatientUpdate)}&lmdRelation={ToQuery(lastRelationUpdate)}", true));
        }

        public Task<string> CreatePatients(BulkPatientModel model)
        {
            return Call(Client.PostJson<string>(BulkEndPoint, model, true));
        }

        /// <summary>
        /// RemoteId does not travel, so it is copied into Id for the server to find each patient.
        /// </summary>
        public Task<string> UpdatePatients(BulkPatientModel model)
        {
            // The loop changes the caller's model in place, so after the call every Patient.Id
            // holds its RemoteId. A null Patients list, or a null Patient, throws before any
            // request goes out.
            foreach (var item in model.Patients)
            {
                item.Patient.Id = item.Patient.RemoteId;
            }
            return Call(Client.PutJson<string>(BulkEndPoint, model, true));
        }

        public Task<string> SendSummary(PatientReminderModel model)
        {
            return Call(Client.PostJson<string>("/api/PatientSummary", model, true));
        }
    }
}
