/*
 * Checks the XAML value helpers. The Material markup extension turns a palette member into its
 * colour and gives Color.Default for a value outside the palette. The colour and icon type
 * converters accept text either as a number or as a member name, as the inline cases show.
 */
using Mobile.Core.Views.AwesomeV5;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Views.MarkupExtensions;
using Xamarin.Forms;
using Xunit;

namespace LannoTix.Tests.FormsCore
{
    public class XamlValueTests
    {
        [Fact]
        public void MaterialGivesThePaletteColourAndDefaultOutsideIt()
        {
            Assert.Equal(Color.FromHex("#9E9E9E"), new Material { Color = MaterialColorEnum.Grey500 }.ProvideValue(null));
            // A cast of 1 stands for a value with no palette entry, so ProvideValue falls back to
            // Color.Default instead of a hex colour.
            Assert.Equal(Color.Default, new Material { Color = (MaterialColorEnum)1 }.ProvideValue(null));
        }

        [Theory]
        [InlineData("5", MaterialColorEnum.Red500)]
        [InlineData("239", MaterialColorEnum.Grey500)]
        [InlineData("Grey300", MaterialColorEnum.Grey300)]
        public void XamlColoursAreReadByNumberOrName(string text, MaterialColorEnum expected)
        {
            Assert.Equal(expected, new MaterialColorEnumConverter().ConvertFromInvariantString(text));
        }

        [Theory]
        [InlineData("135", AwesomeCharV5.BanSolid)]
        [InlineData("892", AwesomeCharV5.HomeSolid)]
        [InlineData("1549", AwesomeCharV5.ConversationBubbleSolid)]
        [InlineData("Check", AwesomeCharV5.Check)]
        public void XamlIconsAreReadByNumberOrName(string text, AwesomeCharV5 expected)
        {
            Assert.Equal(expected, new AwesomeCharV5Converter().ConvertFromInvariantString(text));
        }
    }
}
