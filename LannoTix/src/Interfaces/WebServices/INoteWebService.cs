/*
 * Note web calls: fetch notes from a date onward, create a note with an isOffice flag, update one,
 * and delete by id with an isAppointment flag.
 */
using LannoTix.Models.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface INoteWebService : IWebServiceBase
    {
        Task<IEnumerable<NoteApi>> LastFrom(DateTime lastUpdatedDate);
        Task Create(NoteApi model, bool isOffice);
        Task Update(EditNoteApi model);
        Task Delete(int id, bool isAppointment);
    }
}
