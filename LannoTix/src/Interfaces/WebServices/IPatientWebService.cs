/*
 * Patient calls: create or update one patient, each returning a PatientSummary. Others fetch
 * relations or office patients from given dates, create or update patients in bulk through
 * BulkPatientModel with a string reply, and send a reminder summary.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Api.PatientModels;
using LannoTix.Models.Api.Bulk;
using LannoTix.Models.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IPatientWebService : IWebServiceBase
    {
        Task<PatientSummary> Create(PatientEditModelApi model);
        Task<IEnumerable<PhysicianPatientRelation>> LastRelations(DateTime lastUpdate);
        /// <summary>
        /// Takes two separate cut-off dates, one for patients and one for relations.
        /// </summary>
        Task<OfficePatients> LastOfficeRelations(DateTime lastPatientUpdate, DateTime lastRelationUpdate);
        Task<PatientSummary> Update(PatientEditModelApi model);
        Task<string> CreatePatients(BulkPatientModel model);
        Task<string> UpdatePatients(BulkPatientModel model);
        Task<string> SendSummary(PatientReminderModel model);
    }
}
