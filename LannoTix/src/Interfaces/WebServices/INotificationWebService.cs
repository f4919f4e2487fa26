/*
 * Notification calls: fetch notifications from a given date onward, and mark all of them as read.
 */
using LannoTix.Models.Db;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface INotificationWebService : IWebServiceBase
    {
        Task<IEnumerable<NotificationModel>> LastFrom(DateTime lastUpdatedDate);
        Task MarkAllAsRead();
    }
}
