/*
 * Screen size classes from S to Xl, valued 0 to 3.
 */
namespace LannoTix.Models.Ui
{
    public enum ScreenFormat
    {
        S, M, L, Xl

    }
}
