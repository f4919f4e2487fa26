/*
 * Syncs PhysicianFile records from the document web service into the local database and manages
 * the downloaded files behind them. Refresh fetches the changes since the latest stored update
 * date. It stores records that are not flagged deleted, then removes flagged ones together with
 * their local files. Store keeps an existing local copy when the modification stamp is unchanged,
 * and can take over the file of a finished upload whose RemoteId matches the record. Only Refresh
 * takes the static semaphore; the query methods and UpdateFileInfo run without it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.Repositories
{
    public class DocumentRepository : IRepository
    {
        /// <summary>
        /// Static and shared by all instances, but only Refresh waits on it.
        /// </summary>
        private static readonly SemaphoreSlim DocumentsSemaphore = new SemaphoreSlim(1);

        private readonly IFileService _fileService;
        private readonly IDocumentWebService _documentWebService;
        private readonly IConnectivity _connectivity;
        private readonly DbAccessor _db;


        public DocumentRepository(DbAccessor db, IFileService fileService, IDocumentWebService documentWebService, IConnectivity connectivity)
        {
            _db = db;
            _fileService = fileService;
            _documentWebService = documentWebService;
            _connectivity = connectivity;
        }

        /// <summary>
        /// Returns the web service itself so callers can inspect its status. When offline, no call
        /// is made, so that status is whatever the previous call left.
        /// </summary>
        public async Task<IWebServiceBase> Refresh()
        {
            await DocumentsSemaphore.WaitAsync();

            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _documentWebService;
                }

                // The date read from the stored PhysicianFile rows is passed to LastFrom.
                var lastUpdatedDate = await _db.GetLastUpdatedDate<PhysicianFile>();
                var allDocuments = await _documentWebService.LastFrom(lastUpdatedDate);
                if (!_documentWebService.IsSuccess)
                {
                    return _documentWebService;
                }

                // Live records are stored before flagged ones are deleted.
                var all = allDocuments.Where(x => !x.IsDeleted).ToList();
                var toDelete = allDocuments.Where(x => x.IsDeleted).ToList();

                foreach (var file in all)
                {
                    await Store(file);
                }

                if (toDelete.Any())
                {
                    foreach (var file in toDelete)
                    {
                        await Delete(file);
                    }
                }

                return _documentWebService;
            }
            finally
            {
                DocumentsSemaphore.Release();
            }
        }

        /// <summary>
        /// The local file is removed only if a stored row exists with a non-empty path to a file
        /// that is present. The row is then deleted using the incoming record.
        /// </summary>
        private async Task Delete(PhysicianFile file)
        {
            var one = await _db.GetItemAsync<PhysicianFile>(x => x.Id == file.Id);

            if (one != null && !string.IsNullOrEmpty(one.LocalPath) && _fileService.FileExists(one.LocalPath))
            {
                _fileService.Delete(one.LocalPath);
            }

            await _db.DeleteAsync(file);
        }

        private async Task Store(PhysicianFile file)
        {
            var one = await _db.GetItemAsync<PhysicianFile>(x => x.Id == file.Id);

            var uploadFile = await _db.GetItemAsync<UploadFile>(x => x.RemoteId == file.Id && x.UploadStatus == UploadStatus.Done);

            if (one != null)
            {
                // An unchanged stamp carries the stored path and size onto the incoming record, so
                // the update keeps the downloaded copy. A changed stamp deletes the old copy as
                // stale.
                if (file.LastFileModification == one.LastFileModification)
                {
                    file.LocalPath = one.LocalPath;
                    file.LocalSize = one.LocalSize;
                }
                else if (!string.IsNullOrEmpty(one.LocalPath))
                {
                    _fileService.Delete(one.LocalPath);
                }
                await _db.UpdateAsync(file);
            }
            else
            {
                // A new record may match a finished upload whose file still exists. If the record
                // has no modification stamp, the upload's file is adopted; otherwise that file is
                // deleted.
                if (uploadFile != null && _fileService.FileExists(uploadFile.LocalPath))
                {
                    if (file.LastFileModification == null)
                    {
                        file.LocalPath = uploadFile.LocalPath;
                        file.LocalSize = uploadFile.LocalSize;
                    }
                    else
                    {
                        _fileService.Delete(uploadFile.LocalPath);
                    }

                    // Setting RemoteId to -1 stops this upload from matching later Store calls.
                    uploadFile.RemoteId = -1;
                    await _db.UpdateAsync(uploadFile);
                }
                await _db.InsertAsync(file);
            }
        }

        /// <summary>
        /// Files with a null PatientId, copied into an array.
        /// </summary>
        public async Task<IList<PhysicianFile>> AllMine()
        {
            var files = await _db.GetAllAsync<PhysicianFile>(x => x.PatientId == null);

            return files.ToArray();
        }

        public async Task<PhysicianFile> One(int documentId)
        {
            return await _db.GetItemAsync<PhysicianFile>(x => x.Id == documentId);
        }

        public async Task<IList<PhysicianFile>> AllForPatient(int patientId)
        {
            var files = await _db.GetAllAsync<PhysicianFile>(x => x.PatientId == patientId);

            return files.ToArray();
        }

        public async Task<int> CountForPatient(int patientId)
        {
            return await _db.CountAsync<PhysicianFile>(x => x.PatientId == patientId);
        }

        /// <summary>
        /// Expects a stored record with this id. A path has its size read and stored. A null path,
        /// or a FileNotFoundException from GetFileSize, clears the path and sets the size to 0.
        /// </summary>
        public async Task UpdateFileInfo(int id, string path = null)
        {
            var file = await _db.GetItemAsync<PhysicianFile>(x => x.Id == id);

            try
            {
                if (path != null)
                {
                    var size = _fileService.GetFileSize(path);
                    file.LocalPath = path;
                    file.LocalSize = size;

                    await _db.UpdateAsync(file);
                    return;
                }
            }
            catch (FileNotFoundException) { }

            file.LocalPath = null;
            file.LocalSize = 0;

            await _db.UpdateAsync(file);
        }
    }
}
