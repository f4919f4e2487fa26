/*
 * Holds editable fields, each kept in a backing field behind a setter. The setter returns early on
 * an unchanged value and otherwise calls the base class's RaisePropertyChanged, so bound views
 * hear only about real changes. The constructor seeds today's date, a Duration of 30 and
 * IsRdvConfirmed set to true.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System;

namespace LannoTix.Models.Api
{
    public class NewRdvModel : RdvModelBase
    {
        private bool _newSlot;
        private DateTime _date;
        private PhysicianParameters _physicianParameters;
        private string _startHour;
        private int _duration;
        private string[] _slots;
        public NewRdvModel()
        {
            // Takes the date part of NowUnspecified from the resolved IDateTimeService, so Date
            // starts at midnight of the current day. The service must be registered with
            // MobileUnity before construction.
            Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
            Duration = 30;
            IsRdvConfirmed = true;
        }
        [JsonProperty(PropertyName = "ab")]
        public PhysicianParameters PhysicianParameters
        {
            get
            {
                return _physicianParameters;
            }
            set
            {
                // object.Equals treats two nulls as equal and otherwise defers to the value's own
                // Equals. An equal but distinct instance therefore raises no change.
                if (object.Equals(_physicianParameters, value))
                {
                    return;
                }
                _physicianParameters = value;
                RaisePropertyChanged("PhysicianParameters");
            }
        }
        [JsonProperty(PropertyName = "ac")]
        public bool NewSlot
        {
            get
            {
                return _newSlot;
            }
            set
            {
                if (value == _newSlot) return;
                _newSlot = value;
                RaisePropertyChanged(nameof(NewSlot));
            }
        }

        [JsonProperty(PropertyName = "ad")]
        public string StartHour
        {
            get
            {
                return _startHour;
            }
            set
            {
                // Ordinal comparison matches characters exactly, so "8:00" and "08:00" count as
                // different and assigning one over the other raises a change.
                if (string.Equals(_startHour, value, StringComparison.Ordinal))
                {
                    return;
                }
                _startHour = value;
                RaisePropertyChanged("StartHour");
            }
        }

        [JsonProperty(PropertyName = "ae")]
        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration == value)
                {
                    return;
                }
                _duration = value;
                RaisePropertyChanged("Duration");
            }
        }
        [JsonProperty(PropertyName = "af")]
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                if (DateTime.Equals(_date, value)) return;
                if (value.Equals(_date)) return;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
        [JsonProperty(PropertyName = "ag")]
        public string[] Slots
        {
            get
            {
                return _slots;
            }
            set
            {
                // Arrays compare by reference here. Assigning a new array with identical contents
                // still raises a change, while changing elements of the current array raises none.
                if (object.Equals(Slots, value))
                {
                    return;
                }
                _slots = value;
                RaisePropertyChanged("Slots");
            }
        }
    }
}
