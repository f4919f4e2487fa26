/*
 * Stores a filter on week days and times, kept in a SQLite table keyed by Id and exchanged as
 * JSON, and optionally tied to a physician, patient or motive. It holds the day choice both as a
 * single DayFilter and as DayFilterFlag bits, along with start and end times and an optional date
 * range. ComputeInterval must be called after Start or End changes so that the HHMM integers stay
 * in step. The day tests and text output read only the flags and times.
 */
using System;
using SQLite;
using System.Linq;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LannoTix.Models.Db
{
    public class WeekDayFilter
    {
        [JsonProperty(PropertyName = "i")]
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "c")]
        public DateTime CreationDate { get; set; }

        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }

        [JsonProperty(PropertyName = "pid")]
        public int? PatientId { get; set; }

        [JsonProperty(PropertyName = "mid")]
        public int? MotiveId { get; set; }

        [JsonProperty(PropertyName = "f")]
        public FilterType FilterType { get; set; }

        [JsonProperty(PropertyName = "wd")]
        public DayFilter WeekDay { get; set; }

        [JsonProperty(PropertyName = "wdf")]
        public DayFilterFlag WeekDayFlags { get; set; }

        [JsonProperty(PropertyName = "s")]
        public DateTime Start { get; set; }

		[JsonProperty(PropertyName = "e")]
        public DateTime End { get; set; }

        [JsonProperty(PropertyName = "id")]
        public bool IsDeleted { get; set; }

        [JsonProperty(PropertyName = "lmd")]
        public DateTime LastModificationDate { get; set; }

        [JsonProperty(PropertyName = "mb")]
        public string ModifiedBy { get; set; }

        [JsonProperty(PropertyName = "fd")]
        public DateTime? FromDate { get; set; }

        [JsonProperty(PropertyName = "td")]
        public DateTime? ToDate { get; set; }

		/// <summary>
		/// StartInt and EndInt have private setters, and in this class only ComputeInterval assigns
		/// them.
		/// </summary>
		[JsonProperty(PropertyName = "si")]
        public int StartInt { get; private set; }

        [JsonProperty(PropertyName = "ei")]
        public int EndInt { get; private set; }

        private const int AllWeek = 127;
        private const int AllWeek6Days = 126;
        private const int AllOpenWeek = 62; //Monday to Friday in day of week int value

        public void ComputeInterval()
        {
            // Encodes the time of day as HHMM so intervals compare as plain integers: 9:05 gives
            // 905 and 14:30 gives 1430. The date part of Start and End is dropped.
            StartInt = Start.Hour * 100 + Start.Minute;
            EndInt = End.Hour * 100 + End.Minute;
        }

        /// <summary>
        /// Tests the flag bit for the given day. A DayOfWeek value outside Sunday to Saturday,
        /// which a cast from int can produce, throws ArgumentOutOfRangeException.
        /// </summary>
        public bool IsDayFlagsSelected(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return (WeekDayFlags & DayFilterFlag.Sunday) != 0;
                case DayOfWeek.Monday:
                    return (WeekDayFlags & DayFilterFlag.Monday) != 0;
                case DayOfWeek.Tuesday:
                    return (WeekDayFlags & DayFilterFlag.Tuesday) != 0;
                case DayOfWeek.Wednesday:
                    return (WeekDayFlags & DayFilterFlag.Wednesday) != 0;
                case DayOfWeek.Thursday:
                    return (WeekDayFlags & DayFilterFlag.Thursday) != 0;
                case DayOfWeek.Friday:
                    return (WeekDayFlags & DayFilterFlag.Friday) != 0;
                case DayOfWeek.Saturday:
                    return (WeekDayFlags & DayFilterFlag.Saturday) != 0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dayOfWeek), dayOfWeek, null);
            }
        }
        
        public string DayFlagsToString()
        {
            // With no flags the result is null rather than an empty string, so ToString then
            // begins with " de".
            if (WeekDayFlags == DayFilterFlag.None) return null;

            // Only exact matches for the full week, Monday to Saturday, and Monday to Friday get
            // range phrases. Any other set, such as Tuesday to Saturday, falls through to the
            // list.
            if (WeekDayFlags == (DayFilterFlag.Sunday | DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday | DayFilterFlag.Saturday)) return "du lundi au dimanche";
            if (WeekDayFlags == (DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday | DayFilterFlag.Saturday)) return "du lundi au samedi";
            if (WeekDayFlags == (DayFilterFlag.Monday | DayFilterFlag.Tuesday | DayFilterFlag.Wednesday | DayFilterFlag.Thursday | DayFilterFlag.Friday)) return "du lundi au vendredi";
            
            // Lists the selected days from Monday to Sunday, comma-separated; Monday plus Sunday
            // gives "lundi, dimanche".
            var list = new System.Collections.Generic.List<string>();
            if ((WeekDayFlags & DayFilterFlag.Monday) != 0 ) list.Add("lundi");
            if ((WeekDayFlags & DayFilterFlag.Tuesday) != 0 ) list.Add("mardi");
            if ((WeekDayFlags & DayFilterFlag.Wednesday) != 0 ) list.Add("mercredi");
            if ((WeekDayFlags & DayFilterFlag.Thursday) != 0 ) list.Add("jeudi");
            if ((WeekDayFlags & DayFilterFlag.Friday) != 0 ) list.Add("vendredi");
            if ((WeekDayFlags & DayFilterFlag.Saturday) != 0 ) list.Add("samedi");
            if ((WeekDayFlags & DayFilterFlag.Sunday) != 0 ) list.Add("dimanche");
            return string.Join(", ", list);
        }

        public override string ToString()
        {
            // H:mm prints the hour without a leading zero, so Monday only from 9:00 to 14:30 gives
            // "lundi de 9:00 à 14:30".
            return $"{DayFlagsToString()} de {Start:H:mm} à {End:H:mm}";
        }

        /// <summary>
        /// Compares only the schedule fields: weekday, flags, start, end and the date range. Id,
        /// the physician, patient and motive ids, FilterType, IsDeleted and the audit fields are
        /// ignored, so two rows with different ids can be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is WeekDayFilter filter))
                return false;

            return WeekDay == filter.WeekDay && WeekDayFlags == filter.WeekDayFlags && Start == filter.Start && End == filter.End && FromDate == filter.FromDate && ToDate == filter.ToDate;
        }

        /// <summary>
        /// This typed overload compares the same six fields. Because it is protected, outside
        /// callers get equality through Equals(object).
        /// </summary>
        protected bool Equals(WeekDayFilter other)
        {
            return WeekDay == other.WeekDay && WeekDayFlags == other.WeekDayFlags && Start.Equals(other.Start) && End.Equals(other.End) && Nullable.Equals(FromDate, other.FromDate) && Nullable.Equals(ToDate, other.ToDate);
        }

        /// <summary>
        /// Hashes the same six fields that Equals compares, so equal filters get equal hashes. The
        /// unchecked block lets the multiplications by 397 wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)WeekDay;
                hashCode = (hashCode * 397) ^ (int)WeekDayFlags;
                hashCode = (hashCode * 397) ^ Start.GetHashCode();
                hashCode = (hashCode * 397) ^ End.GetHashCode();
                hashCode = (hashCode * 397) ^ FromDate.GetHashCode();
                hashCode = (hashCode * 397) ^ ToDate.GetHashCode();
                return hashCode;
            }
        }
    }
}
