/*
 * Maps phone number types to descriptions through Dictionaries.PhoneNumberTypeDescription, with a
 * fixed French label as DefaultValue.
 */
using LannoTix.Helpers;
using LannoTix.Models.Db;
using Mobile.Forms.Core.Converters;

namespace LannoTix.Converters
{
	public class PhoneNumberTypeConverter : DictionaryConverters<PhoneNumberType>
	{
		public PhoneNumberTypeConverter()
		{
			DisplayValues = Dictionaries.PhoneNumberTypeDescription;
			DefaultValue = "type inconnu";
		}
	}
}
