/*
 * Fetches all documentation titles as one tree, rooted in a Node.
 */
using LannoTix.Models.Api;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface ITutorialsWebService : IWebServiceBase
    {
        Task<Node<DocumentationTitleApi>> All();
    }
}
