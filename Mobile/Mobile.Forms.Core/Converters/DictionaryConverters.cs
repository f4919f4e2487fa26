using System;
using System.Collections;

namespace Mobile.Forms.Core.Converters
{
    /// <summary>
    /// The text of a T value read in DisplayValues; DefaultValue for a value it lacks.
    /// </summary>
    public abstract class DictionaryConverters<T> : ConverterBase
    {
        public IDictionary DisplayValues { get; set; }

        public string DefaultValue { get; set; }

        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value is T && DisplayValues.Contains(value) ? DisplayValues[value] : DefaultValue;
        }
    }
}
