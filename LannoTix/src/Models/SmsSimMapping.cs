/*
 * Binds one user's SIM choice for sending SMS. SimNb is the single stored value: 0 selects the
 * first SIM, 1 selects the second, and -1 selects neither. Sim1 and Sim2 are checkbox-style views
 * derived from it. Each path that changes SimNb raises notifications for all three properties, so
 * bound controls stay consistent whichever one the user toggles.
 */
using LannoTix.ViewModels;
using Newtonsoft.Json;

namespace LannoTix.Models
{
    public class SmsSimMapping : ViewModelBase
    {
        private string _applicationUserId;

        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId
        {
            set
            {
                if (string.Equals(_applicationUserId, value)) return;
                _applicationUserId = value;
                RaisePropertyChanged();
            }

            get { return _applicationUserId; }
        }

        private string _fullName;

        [JsonProperty(PropertyName = "n")]
        public string FullName
        {
            set
            {
                if (string.Equals(_fullName, value)) return;
                _fullName = value;
                RaisePropertyChanged();
            }

            get { return _fullName; }
        }
        private int _simNb;

        [JsonProperty(PropertyName = "nb")]
        public int SimNb
        {
            set
            {
                if (_simNb == value) return;
                _simNb = value;
                // Sim1 and Sim2 are computed from SimNb, so they are announced here, otherwise
                // their bindings would show stale values.
                RaisePropertyChanged("Sim1");
                RaisePropertyChanged("Sim2");
                RaisePropertyChanged();
            }

            get { return _simNb; }
        }

        private bool _hasManySim;
        [JsonIgnore]
        public bool HasManySim
        {
            set
            {
                if (_hasManySim == value) return;
                _hasManySim = value;
                RaisePropertyChanged();
            }

            get { return _hasManySim; }
        }

        [JsonIgnore]
        public bool Sim1
        {
            set
            {
                // Setting Sim1 to false while the second SIM is active returns here, because Sim1
                // already reads false, and SimNb stays 1.
                if (Sim1 == value) return;
                // Example: with SimNb at 1, setting Sim1 to true writes 0, after which Sim1 reads
                // true and Sim2 reads false. Setting it to false from 0 writes -1, so both read
                // false. The SimNb setter has already raised both names, so the raises below
                // repeat them.
                if (value)
                    SimNb = 0;
                else SimNb = -1;
                RaisePropertyChanged("Sim2");
                RaisePropertyChanged();
            }

            get { return SimNb == 0; }
        }

        [JsonIgnore]
        public bool Sim2
        {
            set
            {
                // Mirrors Sim1: true writes 1, false writes -1, and an unchanged value returns
                // early, so turning off an inactive SIM leaves the other one selected.
                if (Sim2 == value) return;
                if (value)
                    SimNb = 1;
                else SimNb = -1;


                RaisePropertyChanged("Sim1");
                RaisePropertyChanged();
            }

            get { return SimNb == 1; }
        }
    }
}
