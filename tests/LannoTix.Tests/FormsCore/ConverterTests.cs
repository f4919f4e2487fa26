/*
 * Tests value converters by calling IValueConverter.Convert directly through one helper, so no
 * binding or page is involved. The cases cover a dictionary lookup that falls back to a default, a
 * count converter whose result depends on the target type, two empty-list converters that must
 * always disagree, a height taken from the parameter, and date formatting. Each expected value is
 * fixed in the test itself, so changing a converter's output means changing these assertions.
 */
using System;
using System.Collections.Generic;
using Mobile.Forms.Core.Converters;
using Xamarin.Forms;
using Xunit;

namespace LannoTix.Tests.FormsCore
{
    public class ConverterTests
    {
        /// <summary>
        /// Only Monday is mapped, so Sunday and null both have to reach DefaultValue.
        /// </summary>
        private class DayConverter : DictionaryConverters<DayOfWeek>
        {
            public DayConverter()
            {
                DisplayValues = new Dictionary<DayOfWeek, string> { [DayOfWeek.Monday] = "lundi" };
                DefaultValue = "inconnu";
            }
        }

        /// <summary>
        /// The culture argument is always null here, and the target type defaults to string when
        /// none is given.
        /// </summary>
        private static object Convert(IValueConverter converter, object value, Type targetType = null, object parameter = null)
        {
            return converter.Convert(value, targetType ?? typeof(string), parameter, null);
        }

        [Theory]
        [InlineData(DayOfWeek.Monday, "lundi")]
        [InlineData(DayOfWeek.Sunday, "inconnu")]
        [InlineData(null, "inconnu")]
        public void DictionaryConverterFallsBackToItsDefault(object value, string expected)
        {
            Assert.Equal(expected, Convert(new DayConverter(), value));
        }

        [Fact]
        public void ListCountGivesWhetherAnyForABoolTargetAndTheCountOtherwise()
        {
            var list = new List<int> { 4, 5 };
            Assert.Equal(true, Convert(new ListCountConverter(), list, typeof(bool)));
            // This case passes the integer 0 rather than an empty list, and still expects false
            // for a bool target.
            Assert.Equal(false, Convert(new ListCountConverter(), 0, typeof(bool)));
            Assert.Equal(2, Convert(new ListCountConverter(), list));
        }

        [Fact]
        public void EmptyListConvertersShowTheMessageOrTheListNeverBoth()
        {
            // The three inputs are null, an empty array and a one-item array; only the last should
            // hide the message.
            foreach (var list in new object[] { null, new string[0], new[] { "a" } })
            {
                var visible = (bool)Convert(new EmptyListToVisibleConverter(), list, typeof(bool));
                // The cast only runs when list is not null, because the || stops at the first true
                // test.
                Assert.Equal(list == null || ((string[])list).Length == 0, visible);
                Assert.Equal(!visible, Convert(new EmptyListToCollapseConverter(), list, typeof(bool)));
            }
        }

        [Fact]
        public void HeightComesFromTheParameterOnlyWhenTrue()
        {
            // The parameter comes in as the string "50" and is expected back as the double 50.
            Assert.Equal(50d, Convert(new HeightToHalfTopThicknessConverter(), true, typeof(double), "50"));
            Assert.Equal(0d, Convert(new HeightToHalfTopThicknessConverter(), false, typeof(double), "50"));
        }

        [Fact]
        public void DateFormatComesFromTheParameterWithCapitalNames()
        {
            var date = new DateTime(2024, 5, 3, 9, 5, 0);
            // The converter gets a null culture, yet the expected text uses French day and month
            // names; 3 May 2024 falls on a Friday, so the result starts with "Vendredi".
            Assert.Equal("Vendredi 3 Mai à 9:05", Convert(new DateFormatUpperConverter(), date, parameter: "dddd d MMMM à H:mm"));
            Assert.Equal("03/05/2024", Convert(new ShortDateConverter(), date));
            Assert.Null(Convert(new ShortDateConverter(), null));
        }
    }
}
