/*
 * Fetches the notifications changed since a date, and asks the server to mark every notification
 * as read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    public class NotificationWebService : WebServiceBase, INotificationWebService
    {
        private const string NotificationEndPoint = "/api/Notification";

        public NotificationWebService(IRestService restService) : base(restService)
        { }

        public Task<IEnumerable<NotificationModel>> LastFrom(DateTime lastUpdatedDate)
        {
            return Call(Client.Get<IEnumerable<NotificationModel>>($"{NotificationEndPoint}?lmd={ToQuery(lastUpdatedDate)}", true));
        }

        public Task MarkAllAsRead()
        {
            // The POST sends a null body, and the ReadAll path alone names the action. The object
            // answer is dropped, because the method returns a plain Task.
            return Call(Client.PostJson<object>($"{NotificationEndPoint}/ReadAll", null, true));
        }
    }
}
