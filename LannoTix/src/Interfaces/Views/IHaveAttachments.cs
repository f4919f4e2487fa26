/*
 * Lets a view take an attachment either from a Xamarin.Essentials FileResult, awaited, or from a
 * local FileData, synchronously.
 */
using LannoTix.Models.Local;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LannoTix.Interfaces.Views
{
    public interface IHaveAttachments
    {
        Task AddAttachment(FileResult mediaFile);
        void AddAttachment(FileData mediaFile);
    }
}
