/*
 * Maps appointment statuses to titles through Dictionaries.AppointmentStatusTitle, with a fixed
 * French label as DefaultValue.
 */
using LannoTix.Helpers;
using LannoTix.Models;
using Mobile.Forms.Core.Converters;

namespace LannoTix.Converters
{
	public class AppointmentStatusConverter : DictionaryConverters<AppointmentStatus>
	{
		public AppointmentStatusConverter()
		{
			DisplayValues = Dictionaries.AppointmentStatusTitle;
			DefaultValue = "inconnu";

		}
	}
}
