/*
 * Physician document calls: fetch files from a date onward, delete several by id in one call,
 * upload from an UploadFileViewModel returning ApiFileInfo, and update one file.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Documents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IDocumentWebService : IWebServiceBase
    {
        Task<IEnumerable<PhysicianFile>> LastFrom(DateTime lastUpdatedDate);
        Task<bool> Delete(int[] ids);
        Task<ApiFileInfo> Upload(UploadFileViewModel model);
        Task Update(PhysicianFile model);
    }
}
