/*
 * Checks the phone-number helpers. ToPhone drops spaces, dots and dashes and turns a +33 or 0033
 * prefix into a leading 0, while other country codes keep their international form. IsMobilePhone
 * accepts only complete French mobile numbers. To9NumbersPhone gives the national and +33 forms
 * the same nine-digit key.
 */
using Mobile.Core.Extensions;
using Xunit;

namespace LannoTix.Tests.Mobile
{
    public class PhoneExtensionsTests
    {
        [Theory]
        [InlineData("06 12 34 56 78", "0612345678")]
        [InlineData("+33 6.12.34.56.78", "0612345678")]
        [InlineData("0033-7-12-34-56-78", "0712345678")]
        [InlineData("+41 21 123 45 67", "+41211234567")]
        public void ToPhoneStripsSeparatorsAndMakesFrenchNumbersNational(string input, string expected)
        {
            Assert.Equal(expected, input.ToPhone());
        }

        [Theory]
        [InlineData("+33 7 12 34 56 78", true)]
        [InlineData("01 23 45 67 89", false)]
        [InlineData("06 12 34", false)]
        public void IsMobilePhoneAcceptsOnlyFrenchMobiles(string input, bool expected)
        {
            Assert.Equal(expected, input.IsMobilePhone());
        }

        [Fact]
        public void NationalAndInternationalFormsShareTheirPhoneBookKey()
        {
            // Both forms reduce to the nine digits after their prefix: +33 6… and 06… each give
            // 612345678.
            Assert.Equal("612345678", "+33 6 12 34 56 78".To9NumbersPhone());
            Assert.Equal("612345678", "06.12.34.56.78".To9NumbersPhone());
        }
    }
}
