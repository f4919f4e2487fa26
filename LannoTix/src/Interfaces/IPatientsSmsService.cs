/*
 * Queries patient phone data, filtered by office scope, coming appointments and an optional start
 * and end date. It returns either a summary model or the full phone list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;

namespace LannoTix.Interfaces
{
  public interface IPatientsSmsService: IWebServiceBase
  {   
    Task<PatientsSmsModel> GetSummary(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end);
    Task<IEnumerable<PatientPhone>> GetFull(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end);
  }
}
