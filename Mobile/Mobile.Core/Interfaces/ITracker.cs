/*
 * Contract for sending a tracking event: category, action, optional label, value.
 */
namespace Mobile.Core.Interfaces
{
    public interface ITracker
    {
        void Send(string category, string action, string label = null, long val = 0);
    }
}
