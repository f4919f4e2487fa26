/*
 * Sends note operations to the notes endpoint: reading notes changed since a date, creating,
 * editing and deleting. Create and Delete put their flags in the query string, not in the body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;

namespace LannoTix.WebServices
{
    public class NoteWebService : WebServiceBase, INoteWebService
    {
        private const string NoteEndPoint = "/api/Note";

        public NoteWebService(IRestService restService) : base(restService)
        { }

        public Task<IEnumerable<NoteApi>> LastFrom(DateTime lastUpdatedDate)
        {
            return Call(Client.Get<IEnumerable<NoteApi>>($"{NoteEndPoint}?lmd={ToQuery(lastUpdatedDate)}", true));
        }

        /// <summary>
        /// isOffice lets the note go to the physician it names rather than to the caller.
        /// </summary>
        public Task Create(NoteApi model, bool isOffice)
        {
            // Only a true isOffice adds the query, so a false one posts to the bare endpoint with
            // no isOffice parameter at all.
            return Call(Client.PostJson<object>(isOffice ? NoteEndPoint + "?isOffice=true" : NoteEndPoint, model, true));
        }

        public Task Update(EditNoteApi model)
        {
            // Editing uses PUT with an EditNoteApi, a different shape from the NoteApi used to
            // create.
            return Call(Client.PutJson<object>(NoteEndPoint, model, true));
        }

        public Task Delete(int id, bool isAppointment)
        {
            // The bool goes in by string interpolation, so it reaches the server as True or False.
            return Call(Client.Delete<object>($"{NoteEndPoint}/{id}?isAppointment={isAppointment}", true));
        }
    }
}
