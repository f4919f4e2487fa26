/*
 * Reads motives from the server: either the whole list, or only those changed since a date with at
 * most count entries, each through the shared Call wrapper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    public class MotiveWebService : WebServiceBase, IMotiveWebService
    {
        private const string MotiveEndPoint = "/api/Motive";

        public MotiveWebService(IRestService restService) : base(restService)
        { }

        public Task<IEnumerable<Motive>> Get()
        {
            return Call(Client.Get<IEnumerable<Motive>>(MotiveEndPoint, true));
        }

        /// <summary>
        /// The server answers an empty list when the local copy is current.
        /// </summary>
        public Task<IEnumerable<Motive>> Get(DateTime lmd, int count)
        {
            // lmd is formatted by ToQuery before it goes into the query string, while count is
            // written as is.
            return Call(Client.Get<IEnumerable<Motive>>($"{MotiveEndPoint}?lmd={ToQuery(lmd)}&count={count}", true));
        }
    }
}
