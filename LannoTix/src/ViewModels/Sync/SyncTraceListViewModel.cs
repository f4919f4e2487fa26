/*
 * Loads the sync traces kept in global settings, computes each one's duration and exposes them
 * newest first by StartDate, or null when none are stored. Clean replaces the stored list with an
 * empty one, saves it and rebinds Traces.
 */
using System.Linq;
using LannoTix.Models.Local;
using LannoTix.Models.Sync;

namespace LannoTix.ViewModels.Sync
{
    public class SyncTraceListViewModel : PageViewModelBase
    {
        private System.Collections.Generic.List<SyncTrace> _traces;

        public System.Collections.Generic.List<SyncTrace> Traces
        {
            get => _traces;
            set
            {
                if (Equals(Traces, value))
                    return;
                _traces = value;
                RaisePropertyChanged("Traces");
            }
        }

        public SyncTraceListViewModel()
        {
            var traces = GlobalSettings.Current.SyncTraces;
            if (traces != null && traces.Any())
            {
                traces.ForEach(x => x.ComputeDuration());
            }

            Traces = traces?.OrderByDescending(x => x.StartDate).ToList();
        }

        public void Clean()
        {
            GlobalSettings.Current.SyncTraces = new System.Collections.Generic.List<SyncTrace>();
            GlobalSettings.Save();
            // Unlike the constructor, which builds a new sorted list, this binds the stored list
            // object itself.
            Traces = GlobalSettings.Current.SyncTraces;
        }
    }
}
