using System.ComponentModel;

namespace Mobile.Core.Views.AwesomeV5
{
    /// <summary>
    /// The Font Awesome font an icon is drawn with.
    /// </summary>
    [TypeConverter(typeof(AwesomeStyleConverter))]
    public enum AwesomeStyle
    {
        Regular,
        Solid,
        Light,
        Duotone
    }

    /// <summary>
    /// Reads the value from XAML by name or by number: compiled XAML alone knows only names.
    /// </summary>
    public class AwesomeStyleConverter : EnumConverter
    {
        public AwesomeStyleConverter() : base(typeof(AwesomeStyle))
        {
        }
    }
}
