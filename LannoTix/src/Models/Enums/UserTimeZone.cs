/*
 * Time zone choices for mainland France and overseas regions, each with a French label;
 * FranceEurope is 0 and therefore the default.
 */
using Mobile.Core.Attributes;
using Xamarin.Essentials;

namespace LannoTix.Models.Enums
{
    public enum UserTimeZone
    {
        [EnumName("Métropole - France")]
        FranceEurope,

        [EnumName("France - Ile de La Réunion")]
        Reunion,

        [EnumName("France - Guadeloupe, Martinique")]
        GuadeloupeMartinique,

        [EnumName("France - Guyane")]
        Guyane
    }
}
