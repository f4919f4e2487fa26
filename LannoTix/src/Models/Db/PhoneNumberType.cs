/*
 * Phone number kinds, each with a display label in EnumName. Main is 0 and therefore the default,
 * and because numbering is implicit, member order fixes each value.
 */
using Mobile.Core.Attributes;

namespace LannoTix.Models.Db
{
    public enum PhoneNumberType
    {
        [EnumName("Main")]
        Main,

        [EnumName("Domicile")]
        House,

        [EnumName("Cabinet")]
        ConsultingRoom,

        [EnumName("Bureau")]
        Office,

        [EnumName("Mobile")]
        Mobile,

        [EnumName("Fax Domicile")]
        HouseFax,

        [EnumName("Fax Cabinet")]
        OfficeFax,

        [EnumName("Bipeur")]
        Biper,

        [EnumName("Autre")]
        Other
    }
}
