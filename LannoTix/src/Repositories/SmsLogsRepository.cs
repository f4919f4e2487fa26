using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Models;
using LannoTix.Models.Db;

namespace LannoTix.Repositories
{
    /// <summary>
    /// Local log of the SMS sent: one SmsBulkLog per sending run, one SmsLogItem per SMS.
    /// </summary>
    public class SmsLogsRepository
    {
        private readonly DbAccessor _db;

        public SmsLogsRepository(DbAccessor db)
        {
            _db = db;
        }

        /// <summary>
        /// The insert gives the log its Id, which the items of the run keep as SmsTraceId.
        /// </summary>
        public async Task Add(SmsBulkLog smsBulkLog)
        {
            await _db.InsertAsync(smsBulkLog);
        }

        public async Task Add(SmsLogItem smsLogItem)
        {
            await _db.InsertAsync(smsLogItem);
        }

        public async Task Update(SmsBulkLog smsBulkLog)
        {
            await _db.UpdateAsync(smsBulkLog);
        }

        public async Task<SmsBulkLog> SmsBulkLog(int id)
        {
            return await _db.GetItemAsync<SmsBulkLog>(x => x.Id == id);
        }

        /// <summary>
        /// Items of one type whose appointment starts between the two dates, both included.
        /// </summary>
        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(DateTime from, DateTime to, SmsType smsType)
        {
            return await _db.GetAllAsync<SmsLogItem>(x => x.SmsType == smsType && x.StartDateTime >= from && x.StartDateTime <= to);
        }

        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(IEnumerable<int> patientIds, SmsType smsType)
        {
            var ids = patientIds.ToList();
            return await _db.GetAllAsync<SmsLogItem>(x => x.SmsType == smsType && ids.Contains(x.PatientId));
        }

        /// <summary>
        /// Items of one run, each with its appointment when it is stored locally (office runs use
        /// appointments that are not).
        /// </summary>
        public async Task<IEnumerable<SmsLogItem>> SmsLogItems(int smsBulkLogId)
        {
            var items = await _db.GetAllAsync<SmsLogItem>(x => x.SmsTraceId == smsBulkLogId);
            var appointmentIds = items.Select(x => x.AppointmentId).ToList();
            var appointments = await _db.GetAllAsync<Appointment>(x => appointmentIds.Contains(x.Id));
            foreach (var item in items)
            {
                item.Appointment = appointments.FirstOrDefault(x => x.Id == item.AppointmentId);
            }

            return items;
        }
    }
}
