/*
 * SMS timing: 30 minutes, 1 hour or 1.5 hours before, at 8, or at 19 one or two days before.
 */
using Xamarin.Forms;

namespace LannoTix.Models.Enums
{
    public enum SmsTrigger
    {
        Launch30MinBefore,
        Launch1HBefore,
        Launch1H30MinBefore,
        LaunchAt8,
        LaunchTheDayBeforeAt19,
        LaunchThe2DaysBeforeAt19
    }
}
