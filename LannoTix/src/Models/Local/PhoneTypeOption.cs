/*
 * Pairs a phone number type with the label shown for it. Both values are set by the constructor
 * and can be changed afterwards.
 */
using LannoTix.Models.Db;

namespace LannoTix.Models.Local
{
    public class PhoneTypeOption
    {
        public PhoneTypeOption(PhoneNumberType type, string label)
        {
            Type = type;
            Label = label;
        }

        public PhoneNumberType Type { get; set; }
        public string Label { get; set; }
    }
}
