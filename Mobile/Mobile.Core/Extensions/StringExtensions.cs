/*
 * String helpers: stripping accents, taking the last segment of a dotted name, and cutting a text
 * down to a short preview.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace Mobile.Core.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveDiacritics(this string text)
        {
            // FormD splits "é" into "e" plus a combining accent. Dropping the non-spacing marks
            // and recomposing with FormC turns "élève" into "eleve".
            var chars = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .ToArray();
            return new string(chars).Normalize(NormalizationForm.FormC);
        }

        /// <summary>"A.B.PatientRepository" gives "PatientRepository".</summary>
        public static string GetClassName(this string fullName)
        {
            // With no dot, LastIndexOf gives -1, so the whole string comes back.
            return fullName.Substring(fullName.LastIndexOf('.') + 1);
        }

        /// <summary>
        /// A preview of the text: at most maxLines lines and maxChars characters, with ellipsis
        /// appended when something was cut.
        /// </summary>
        public static string Insight(this string text, int maxChars, out bool isTruncated, int maxLines, string ellipsis)
        {
            isTruncated = false;
            // Null or empty text comes back unchanged, with isTruncated false.
            if (string.IsNullOrEmpty(text))
                return text;
            // Windows line breaks are unified first, so splitting on \n counts each line once.
            text = text.Replace("\r\n", "\n");
            var result = string.Join("\n", text.Split('\n').Take(maxLines));
            if (result.Length > maxChars)
                result = result.Substring(0, maxChars);
            // The preview is compared with the normalised text. For example, "ab\ncd" with
            // maxLines 1 gives "ab", which is marked as truncated and gets the ellipsis after
            // trailing spaces are trimmed.
            isTruncated = result.Length < text.Length;
            return isTruncated ? result.TrimEnd() + ellipsis : result;
        }
    }
}
