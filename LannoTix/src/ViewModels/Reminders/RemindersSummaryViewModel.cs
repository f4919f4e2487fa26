/*
 * Loads the stored bulk SMS logs into Traces, newest first, and can delete both the bulk logs and
 * their per-message items. IncludeLogsAt0 decides in Initialize whether runs that sent no SMS are
 * shown, so it has to be set before Initialize for it to take effect.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Db;

#endregion

namespace LannoTix.ViewModels.Reminders
{
    public class RemindersSummaryViewModel : ViewModelBase
    {
        private IEnumerable<SmsBulkLog> _traces;
        private bool _includeLogsAt0;
        public IEnumerable<SmsBulkLog> Traces
        {
            get => _traces;
            set
            {
                if (Equals(Traces, value))
                    return;
                _traces = value;
                RaisePropertyChanged(nameof(Traces));
            }
        }

        public bool IncludeLogsAt0
        {
            get => _includeLogsAt0;
            set
            {
                if (_includeLogsAt0 == value)
                    return;
                _includeLogsAt0 = value;
                RaisePropertyChanged(nameof(IncludeLogsAt0));
            }
        }
        public async Task Initialize()
        {
            // The ordering and the filter below are deferred LINQ operators, so Traces holds a
            // query that runs when the view enumerates it.
            IEnumerable<SmsBulkLog> traces =(await DbAccessor.Current.GetAllAsync<SmsBulkLog>()).OrderByDescending(x => x.Date);
                
            if(!IncludeLogsAt0)
                traces = traces.Where(x => x.SmsSent > 0);

            Traces = traces;
        }

        public async Task CleanTraces()
        {
            await DbAccessor.Current.DeleteAllAsync<SmsBulkLog>();
            await DbAccessor.Current.DeleteAllAsync<SmsLogItem>();
            // Reads back after the deletes so Traces matches what the table now holds; this reload
            // does not apply the IncludeLogsAt0 filter.
            var all = await DbAccessor.Current.GetAllAsync<SmsBulkLog>();
            Traces = all.OrderByDescending(x => x.Date);
        }
    }
}
