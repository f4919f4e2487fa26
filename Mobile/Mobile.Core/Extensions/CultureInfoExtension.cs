/*
 * Builds once, when the type is first used, a copy of the French culture whose day and month names
 * begin with a capital letter: full, abbreviated and genitive forms alike.
 */
using System.Globalization;
using System.Linq;

namespace Mobile.Core.Extensions
{
    public static class CultureInfoExtension
    {
        /// <summary>
        /// French culture whose day and month names start with a capital: "Lundi 3 Mars".
        /// </summary>
        public static CultureInfo DateTimeUpperCase { get; } = Create();

        private static CultureInfo Create()
        {
            // Clone gives a separate copy, so setting the name arrays changes no other CultureInfo
            // instance.
            var culture = (CultureInfo)new CultureInfo("fr-FR").Clone();
            var format = culture.DateTimeFormat;
            format.DayNames = Capitalize(format.DayNames);
            format.AbbreviatedDayNames = Capitalize(format.AbbreviatedDayNames);
            format.MonthNames = Capitalize(format.MonthNames);
            format.AbbreviatedMonthNames = Capitalize(format.AbbreviatedMonthNames);
            format.MonthGenitiveNames = Capitalize(format.MonthGenitiveNames);
            format.AbbreviatedMonthGenitiveNames = Capitalize(format.AbbreviatedMonthGenitiveNames);
            return culture;
        }

        private static string[] Capitalize(string[] names)
        {
            // Only the first character is raised, with the current culture's ToUpper. Empty
            // entries, such as the empty thirteenth month name, stay as they are.
            return names.Select(n => n.Length == 0 ? n : char.ToUpper(n[0]) + n.Substring(1)).ToArray();
        }
    }
}
