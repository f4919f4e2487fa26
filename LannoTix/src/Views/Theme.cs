/*
 * Holds the app's palette as static readonly Color fields, built once when the class is first used
 * and then shared by every caller, as SectionTitle does with Theme.Primary. Most values come from
 * hex strings or from RGBA channel values, and HolidayColor is the one taken from a library call.
 * Hex strings appear both with and without a leading '#', and Color.FromHex reads both forms.
 * Several fields hold the same color but are separate fields, so changing one leaves its twins
 * unchanged.
 */
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public static class Theme
    {
        /// <summary>
        /// Same value as Primary, 03A9F4, declared separately.
        /// </summary>
        public static readonly Color BarBackgroundColor = Color.FromHex("03A9F4");
        public static readonly Color BarUnselectedColor = Color.FromHex("92dcfe");
        public static readonly Color BarSelectedColor = Color.White;

        public static readonly Color ThemePlaceholderColor = Color.FromHex("9ce0f7");
        /// <summary>
        /// Same value as BarTintColor, 3EC3EF.
        /// </summary>
        public static readonly Color ThemeColor = Color.FromHex("3EC3EF");

        public static readonly Color LoginButtonBackground = Color.FromHex("dbf4fc");
        public static readonly Color LoginButtonColor = Color.FromHex("0f8eb8");

        /// <summary>
        /// The int overload of FromRgba takes channels from 0 to 255, so an alpha of 255 means
        /// fully opaque.
        /// </summary>
        public static readonly Color BackgroundColor = Color.FromRgba(250, 254, 255, 255);
        public static readonly Color BackgroundDarkColor = Color.FromHex("040607");

        /// <summary>
        /// 219, 244, 252 is dbf4fc in hex, the same color as LoginButtonBackground.
        /// </summary>
        public static readonly Color CellBackgroundColor = Color.FromRgba(219, 244, 252, 255);
        public static readonly Color CellForegroundColor = Color.FromRgba(0, 0, 0, 255);

        public static readonly Color CellSubTitleColor = Color.FromRgba(125, 125, 125, 255);

        /// <summary>
        /// 172, 230, 248 is ACE6F8 in hex, the same color as NoInfoColor.
        /// </summary>
        public static readonly Color MessageLightColor = Color.FromRgba(172, 230, 248, 255);

        /// <summary>
        /// Resolved through MaterialHelper when the class is initialized, not from a literal like
        /// the other fields.
        /// </summary>
        public static readonly Color HolidayColor = MaterialHelper.EnumToColor(MaterialColorEnum.Red);
        public static readonly Color WeekendColor = Color.FromHex("#f0f0f0");

        public static readonly Color LoginTextColor = Color.FromRgba(255, 255, 255, 255);

        /// <summary>
        /// Same value as MenuBackgroundColor, 063a4a.
        /// </summary>
        public static readonly Color FormTextColor = Color.FromHex("063a4a");
        /// <summary>
        /// Same value as SeparatorColor, bbeaf9.
        /// </summary>
        public static readonly Color FormBackgroundColor = Color.FromHex("bbeaf9");

        /// <summary>
        /// 47, 146, 254 is 2F92FE in hex, so TitleColor and IconColor are the same color.
        /// </summary>
        public static readonly Color TitleColor = Color.FromRgba(47, 146, 254, 255);

        public static readonly Color IconColor = Color.FromHex("2F92FE");

        public static readonly Color BarTintColor = Color.FromHex("3EC3EF");

        public static readonly Color SeparatorColor = Color.FromHex("bbeaf9");

        public static readonly Color MenuBackgroundColor = Color.FromHex("063a4a");
        public static readonly Color MenuButtonBackgroundColor = Color.FromHex("095369");

        public static readonly Color LinkColor = Color.FromHex("007AFF");

        public static readonly Color SucceedColor = Color.FromHex("6FAD47");
        public static readonly Color ErrorColor = Color.FromHex("BE1E2D");
        public static readonly Color InfoColor = Color.FromHex("009FE2");

        public static readonly Color TextColor = Color.FromHex("8FE4FF");

        public static readonly Color ContrastedBackgroundColor = Color.FromHex("243940");

        public static readonly Color Primary = Color.FromHex("#03A9F4");
        public static readonly Color PrimaryMono = Color.FromHex("015174");
        public static readonly Color PrimaryDark = Color.FromHex("#0288D1");
        public static readonly Color PrimaryLight = Color.FromHex("#B3E5FC");
        public static readonly Color Accent = Color.FromHex("#8BC34A");
        public static readonly Color PrimaryText = Color.FromHex("#212121");
        public static readonly Color SecondaryText = Color.FromHex("#757575");
        public static readonly Color DividerColor = Color.FromHex("#BDBDBD");
        public static readonly Color NoInfoColor = Color.FromHex("ACE6F8");
        public static readonly Color BoxGrayColor = Color.FromHex("#e1e1e1");
        public static readonly Color BoxGreenColor = Color.FromHex("#4fe832");
        public static readonly Color BoxBlueColor = Color.FromHex("#3ec4ef");
        public static readonly Color CalendarHeaderColor = Color.FromHex("#3c3c3c");
        public static readonly Color CalendarBorderColor = Color.FromHex("#cccccc");
    }
}
