using System;
using System.Collections;
using System.Linq;

namespace Mobile.Forms.Core.Converters
{
    /// <summary>
    /// Visible (true) unless the text is null or empty.
    /// </summary>
    public class EmptyStringToCollapseConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }
    }

    public class NullToCollapseConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value != null;
        }
    }

    public class NullToVisibleConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return value == null;
        }
    }

    /// <summary>
    /// Visible (true) when the list is null or empty: for "nothing to show" messages.
    /// </summary>
    public class EmptyListToVisibleConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return ListCountConverter.Count(value) == 0;
        }
    }

    public class EmptyListToCollapseConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            return ListCountConverter.Count(value) > 0;
        }
    }

    /// <summary>
    /// The number of items of a list (or a count itself): for a bool target, whether there are any.
    /// </summary>
    public class ListCountConverter : ConverterBase
    {
        protected override object Convert(object value, Type targetType, object parameter)
        {
            var count = Count(value);
            return targetType == typeof(bool) ? count > 0 : (object)count;
        }

        internal static int Count(object value)
        {
            switch (value)
            {
                case int count:
                    return count;
                case ICollection collection:
                    return collection.Count;
                case IEnumerable items:
                    return items.Cast<object>().Count();
                default:
                    return 0;
            }
        }
    }
}
