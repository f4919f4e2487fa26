using System;
using System.Globalization;
using Mobile.Core.Extensions;

namespace Mobile.Forms.Core.Converters
{
    /// <summary>
    /// A date as French text, in the converter's format or the one given as parameter; null for no date.
    /// </summary>
    public abstract class DateFormatConverterBase : ConverterBase
    {
        private static readonly CultureInfo French = new CultureInfo("fr-FR");

        private readonly string _format;
        private readonly CultureInfo _culture;

        /// <param name="upperCase">Day and month names with a capital.</param>
        protected DateFormatConverterBase(string format, bool upperCase = false)
        {
            _format = format;
            _culture = upperCase ? CultureInfoExtension.DateTimeUpperCase : French;
        }

        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value is DateTime date ? date.ToString(parameter as string ?? _format, _culture) : null;
        }
    }

    public class ShortDateConverter : DateFormatConverterBase
    {
        public ShortDateConverter() : base("dd/MM/yyyy")
        {
        }
    }

    public class DateConverter : DateFormatConverterBase
    {
        public DateConverter() : base("dd/MM/yyyy HH:mm")
        {
        }
    }

    public class LogDateConverter : DateFormatConverterBase
    {
        public LogDateConverter() : base("dd/MM/yyyy HH:mm:ss")
        {
        }
    }

    public class LongDateConverter : DateFormatConverterBase
    {
        public LongDateConverter() : base("dddd d MMMM yyyy")
        {
        }
    }

    public class LongDateUpperConverter : DateFormatConverterBase
    {
        public LongDateUpperConverter() : base("dddd d MMMM yyyy", true)
        {
        }
    }

    public class LongFullDateUpperConverter : DateFormatConverterBase
    {
        public LongFullDateUpperConverter() : base("dddd d MMMM yyyy à HH:mm", true)
        {
        }
    }

    /// <summary>
    /// The date in the format given as parameter, day and month names with a capital.
    /// </summary>
    public class DateFormatUpperConverter : DateFormatConverterBase
    {
        public DateFormatUpperConverter() : base("D", true)
        {
        }
    }

    /// <summary>
    /// A duration in seconds as minutes and seconds: 125 gives "2:05".
    /// </summary>
    public class DurationConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value is int seconds ? $"{seconds / 60}:{seconds % 60:00}" : null;
        }
    }
}
