/*
 * Lets a view model expose a physician id and hold the matching display name.
 */
namespace LannoTix.Interfaces.ViewModels
{
    public interface IHavePhysicianName
    {
        string PhysicianId { get; }
        string PhysicianName { get; set; }
    }
}
