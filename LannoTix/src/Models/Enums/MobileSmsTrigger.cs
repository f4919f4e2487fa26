/*
 * SMS launch timing with values 0, 1, 3 and 4; EveningBefore is an alias equal to
 * LaunchTheDayBeforeFrom8.
 */
namespace LannoTix.Models.Enums
{
    public enum MobileSmsTrigger
    {
        LaunchTheDayBeforeAt19,
        LaunchThe2DaysBeforeAt19,
        Today = 3,
        LaunchTheDayBeforeFrom8,
        EveningBefore = LaunchTheDayBeforeFrom8,
    }
}
