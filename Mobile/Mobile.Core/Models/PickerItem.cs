namespace Mobile.Core.Models
{
    /// <summary>
    /// An entry of a picker: the value and its displayed text.
    /// </summary>
    public class PickerItem<T>
    {
        public PickerItem(T key, string displayValue)
        {
            Key = key;
            DisplayValue = displayValue;
        }

        public T Key { get; }

        public string DisplayValue { get; }

        public override string ToString() => DisplayValue;
    }
}
