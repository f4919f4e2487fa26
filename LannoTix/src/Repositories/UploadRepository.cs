using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Db;
using Mobile.Core.Models.Enums;

namespace LannoTix.Repositories
{
    /// <summary>
    /// The documents queued for upload, kept in the local database so the queue survives a
    /// restart.
    /// </summary>
    public class UploadRepository
    {
        private readonly DbAccessor _db;

        public UploadRepository(DbAccessor db)
        {
            _db = db;
        }

        public async Task Add(UploadFile uploadFile)
        {
            await _db.InsertAsync(uploadFile);
        }

        public async Task Update(UploadFile uploadFile)
        {
            await _db.UpdateAsync(uploadFile);
        }

        /// <summary>
        /// The files not sent yet, in the order they were queued.
        /// </summary>
        public async Task<IEnumerable<UploadFile>> QueueList()
        {
            return await _db.GetAllAsync<UploadFile, int>(x => x.UploadStatus != UploadStatus.Sent, x => x.Id);
        }
    }
}
