/*
 * Horizontal placement of a button: left, centre or right.
 */
namespace LannoTix.Models.Enums
{
    public enum ButtonPosition
    {
        Left,
        Center,
        Right
    }
}
