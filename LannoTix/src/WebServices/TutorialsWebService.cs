/*
 * Fetches all the tutorial documentation as a single tree, a Node of DocumentationTitleApi, with
 * one authenticated GET.
 */
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;

namespace LannoTix.WebServices
{
    public class TutorialsWebService : WebServiceBase, ITutorialsWebService
    {
        public TutorialsWebService(IRestService restService) : base(restService)
        { }

        public Task<Node<DocumentationTitleApi>> All()
        {
            return Call(Client.Get<Node<DocumentationTitleApi>>("/api/Tutorial", true));
        }
    }
}
