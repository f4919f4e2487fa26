using System.Linq;
using System.Text;

namespace Mobile.Core.Extensions
{
    /// <summary>
    /// French phone numbers.
    /// </summary>
    public static class PhoneExtensions
    {
        private const string Separators = " .-/()\u00a0";

        /// <summary>
        /// Keeps the digits (and a leading +); a French number in international form
        /// (+33, 0033 or 33 before 9 digits) becomes national: "+33 6 12 34 56 78" gives "0612345678".
        /// </summary>
        public static string ToPhone(this string phone)
        {
            if (phone == null)
                return null;
            var builder = new StringBuilder();
            foreach (var c in phone.Trim())
            {
                if (char.IsDigit(c) || (c == '+' && builder.Length == 0))
                    builder.Append(c);
            }
            var result = builder.ToString();
            foreach (var prefix in new[] { "+33", "0033", "33" })
            {
                if (result.Length == prefix.Length + 9 && result.StartsWith(prefix))
                    return "0" + result.Substring(prefix.Length);
            }
            return result;
        }

        /// <summary>A French mobile: 06 or 07 and 8 more digits, once normalised.</summary>
        public static bool IsMobilePhone(this string phone)
        {
            var p = phone.ToPhone();
            return p != null && p.Length == 10 && (p.StartsWith("06") || p.StartsWith("07")) && p.All(char.IsDigit);
        }

        /// <summary>Only digits, separators and a leading +, with at least one digit.</summary>
        public static bool IsPhoneNumber(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;
            var t = text.Trim();
            return t.Any(char.IsDigit)
                   && t.Select((c, i) => char.IsDigit(c) || Separators.IndexOf(c) >= 0 || (c == '+' && i == 0)).All(ok => ok);
        }

        /// <summary>The last 9 characters of the normalised number (all of it when shorter).</summary>
        public static string To9NumbersPhone(this string phone)
        {
            var p = phone.ToPhone();
            return p != null && p.Length >= 9 ? p.Substring(p.Length - 9) : p;
        }

        /// <summary>A national number in pairs, "06 12 34 56 78"; others normalised only.</summary>
        public static string ToWhiteSpacePhone(this string phone)
        {
            var p = phone.ToPhone();
            if (p == null || p.Length != 10 || !p.All(char.IsDigit))
                return p;
            return string.Join(" ", Enumerable.Range(0, 5).Select(i => p.Substring(i * 2, 2)));
        }
    }
}
