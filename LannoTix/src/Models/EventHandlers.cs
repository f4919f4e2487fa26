/*
 * Only declares the parameterless ItemsUpdatedHandler delegate type; the constructor does nothing.
 */
namespace LannoTix.Models
{
	public class EventHandlers
	{
		public delegate void ItemsUpdatedHandler();

		public EventHandlers()
		{
		}
	}
}
