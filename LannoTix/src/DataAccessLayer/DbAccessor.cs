/*
 * Keeps one SQLite async connection per user, opened by InitializeDb, and serializes most reads
 * and writes on it through one static semaphore so only one runs at a time. InitializeDb must
 * complete before the other members are used, because they all work through _db. The generic
 * helpers forward to SQLite-net table queries or raw SQL, pass any failure to WriteException and
 * rethrow it. The GetLastUpdatedDate overloads and FirstOrDefaultAsync find the newest
 * LastModificationDate for a table or query. DeleteDatabase drops every table created in
 * InitializeDb, clears the stored sync markers and, when permitted, the phone's contacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.Api;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Models.Table;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Messages;
using Newtonsoft.Json;
using Plugin.Connectivity;
using SQLite;
using Xamarin.Essentials;

namespace LannoTix.DataAccessLayer
{
    /// <summary>
    /// Reached only through Current, so every caller shares the one connection and the one lock.
    /// </summary>
    public class DbAccessor
    {
        #region Fields
        /// <summary>
        /// A count of one makes this an async mutex. SemaphoreSlim is not reentrant, so a method
        /// that holds it must not call another locking method of this class, or it would wait
        /// forever.
        /// </summary>
        private static readonly SemaphoreSlim DbSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Formatted with the username in InitializeDb, so a user named "user1" gets the file
        /// "db-v8-user1.dat".
        /// </summary>
        private const string DbName = "db-v8-{0}.dat";

        /// <summary>
        /// Must match the version prefix in DbName. Otherwise DeleteOldDb would treat the current
        /// file as old and delete it, for example if this were "9" while DbName still read "db-v8".
        /// </summary>
        private const string DbVersion = "8";

        /// <summary>
        /// Created lazily by Current and reused after that.
        /// </summary>
        private static DbAccessor _dbAccessor;

        /// <summary>
        /// Null until InitializeDb runs. Calling any query before that fails on a null connection.
        /// </summary>
        private SQLiteAsyncConnection _db;
        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances can only come from Current.
        /// </summary>
        private DbAccessor()
        {
        }
        #endregion

        /// <summary>
        /// Opens or creates the user's database file, ensures every table exists, then removes
        /// database files of other versions. All of this runs under the lock so no query can see a
        /// half-built schema.
        /// </summary>
        public async Task InitializeDb(string username)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var fileService = MobileUnity.Resolve<IFileService>();
                var path = fileService.GetFilePath(String.Format(DbName, username));

                // This check has to come before the connection is opened. The Create flag makes
                // the file, so a later check would always find it present and the sync dates would
                // never be reset.
                if (!fileService.FileExists(path))
                {
                    // database has been recreated. We need to reset dates used for sync.
                    ResetSyncDates();
                }
                // ReadWrite plus Create opens the file if it exists and creates it otherwise.
                _db = new SQLiteAsyncConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);

                // CreateTableAsync creates a missing table and adds columns missing from an
                // existing one, so repeating this on every start is harmless.
                await _db.CreateTableAsync<Patient>();
                await _db.CreateTableAsync<PhysicianPatientRelation>();
                await _db.CreateTableAsync<PhoneNumber>();
                await _db.CreateTableAsync<Appointment>();
                await _db.CreateTableAsync<TableNote>();
                await _db.CreateTableAsync<NotificationModel>();
                await _db.CreateTableAsync<SmsBulkLog>();
                await _db.CreateTableAsync<SmsLogItem>();
                await _db.CreateTableAsync<PhysicianFile>();
                await _db.CreateTableAsync<UploadFile>();
                await _db.CreateTableAsync<Motive>();
                await _db.CreateTableAsync<MotiveAssetRelation>();
                await _db.CreateTableAsync<Asset>();
                await _db.CreateTableAsync<MotiveAppointmentRelation>();
                await _db.CreateTableAsync<AppointmentAssetRelation>();
                await _db.CreateTableAsync<WeekDayFilter>();

                // Runs after the current file is open and its tables exist. The current file
                // carries the current version prefix, so it is never removed here.
                DeleteOldDb();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Scans the files from the file service and deletes every file whose name starts with
        /// "db-v" but not with the current version prefix.
        /// </summary>
        private static void DeleteOldDb()
        {
            var fileService = MobileUnity.Resolve<IFileService>();
            var fileInfos = fileService.GetFiles(string.Empty);
            foreach (var fileInfo in fileInfos)
            {
                var filePath = fileInfo;
                // Keeps the text after the last '/'. A path with no '/' is used whole as the file
                // name.
                var fileNameArray = filePath.Split('/');
                var fileName = fileNameArray[fileNameArray.Length - 1];
                var fileSize = fileService.GetFileSize(fileInfo);

                // With DbVersion "8", "db-v7-user1.dat" is deleted and "db-v8-user1.dat" is kept.
                // Names without the "db-v" prefix are never touched.
                if (fileName.StartsWith("db-v") && !fileName.StartsWith($"db-v{DbVersion}"))
                {
                    try
                    {
                        // A file that is already gone is ignored. Any other exception escapes and
                        // makes InitializeDb fail after the lock is released.
                        fileService.Delete(fileInfo);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Drops the tables but does not recreate them, so table queries need InitializeDb again
        /// before they can work. It holds the lock for the whole sequence, contact clearing
        /// included.
        /// </summary>
        public async Task DeleteDatabase()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                // Cleared first, so the next sync starts from scratch even if a later drop throws.
                ResetSyncDates();

                await _db.DropTableAsync<Patient>();
                await _db.DropTableAsync<PhysicianPatientRelation>();
                await _db.DropTableAsync<PhoneNumber>();
                await _db.DropTableAsync<Appointment>();
                await _db.DropTableAsync<TableNote>();
                await _db.DropTableAsync<NotificationModel>();
                await _db.DropTableAsync<SmsBulkLog>();
                await _db.DropTableAsync<SmsLogItem>();
                await _db.DropTableAsync<PhysicianFile>();
                await _db.DropTableAsync<UploadFile>();
                await _db.DropTableAsync<Motive>();
                await _db.DropTableAsync<MotiveAssetRelation>();
                await _db.DropTableAsync<Asset>();
                await _db.DropTableAsync<MotiveAppointmentRelation>();
                await _db.DropTableAsync<AppointmentAssetRelation>();
                await _db.DropTableAsync<WeekDayFilter>();
                
                // Réinitialise la date de synchro des Motive et Asset pour provoquer la mise à jour des données.
                MobileUnity.Resolve<MotiveRepository>().ResetLastRefresh();
                MobileUnity.Resolve<AssetRepository>().ResetLastRefresh();

                // Contact clearing is skipped entirely in the SMS build.
                if (AppConfig.IsNotSmsApp)
                {
                    var writeStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.ContactsWrite>();
                    var readStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.ContactsRead>();

                    // The permissions are only checked, never requested. Contacts are deleted only
                    // when both read and write are already granted.
                    if (writeStatus == PermissionStatus.Granted && readStatus == PermissionStatus.Granted)
                    {
                        var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
                        // The null-conditional call skips deletion when no IPhoneBookApi is
                        // registered, provided Resolve returns null in that case.
                        phoneBookApi?.DeleteAllContacts();
                    }
                }
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Clears only the appointment sync date and saves it. With no current user settings it
        /// does nothing.
        /// </summary>
        private static void ResetSyncDates()
        {
            if (UserSettings.Current == null)
                return;
            
            UserSettings.Current.LastAppointmentSync = null;
            UserSettings.Current.Save();
        }

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards.
        /// </summary>
        public static DbAccessor Current
        {
            get { return _dbAccessor ?? (_dbAccessor = new DbAccessor()); }
        }

        /// <summary>
        /// Calls made directly on this connection bypass the semaphore and can run alongside the
        /// locked helpers.
        /// </summary>
        public SQLiteAsyncConnection Db => _db;

        /// <summary>
        /// SQLite-net deletes by the item's primary key and returns the number of rows removed, 0
        /// when no row matches.
        /// </summary>
        public async Task<int> DeleteAsync<T>(T item) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.DeleteAsync(item);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(DeleteAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Empties the table by dropping and recreating it rather than deleting rows one by one.
        /// </summary>
        public async Task DeleteAllAsync<T>() where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                await _db.DropTableAsync<T>();
                await _db.CreateTableAsync<T>();
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(DeleteAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes one item at a time by primary key, not inside a transaction. If one delete
        /// throws, the earlier ones stay done and the rest are skipped.
        /// </summary>
        public async Task DeleteAllAsync<T>(IEnumerable<T> items)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                foreach (var item in items)
                {
                    await _db.DeleteAsync(item);
                }
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(DeleteAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs a non-query statement with args bound to '?' placeholders and returns the number of
        /// rows affected.
        /// </summary>
        public async Task<int> ExecuteAsync(string query, params object[] args)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.ExecuteAsync(query, args);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(ExecuteAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Loads every row of T's table into memory.
        /// </summary>
        public async Task<IReadOnlyList<T>> GetAllAsync<T>() where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.Table<T>().ToListAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// SQLite-net turns the filter into a SQL WHERE clause, so it may only use members and
        /// operators that SQLite-net can translate.
        /// </summary>
        public async Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> filter) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.Table<T>().Where(filter).ToListAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, "GetAllAsyncFiltered");
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Sorts ascending by orderBy. A take of 0 or less means no limit, so take = 5 returns at
        /// most five of the earliest rows and take = 0 returns them all.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllAsync<T, TU>(Expression<Func<T, bool>> filter, Expression<Func<T, TU>> orderBy, int take = 0) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var query = _db.Table<T>().Where(filter).OrderBy(orderBy);
                if (take > 0)
                {
                    query = query.Take(take);
                }
                return await query.ToListAsync();              

            }
            catch (Exception ex)
            {
                WriteException(ex, "GetAllAsyncFiltered");
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// The descending counterpart of the ascending overload: take = 1 gives the single highest
        /// row, take = 0 gives all rows.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllAsyncDesc<T, TU>(Expression<Func<T, bool>> filter, Expression<Func<T, TU>> orderBy, int take = 0) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var query = _db.Table<T>().Where(filter).OrderByDescending(orderBy);
                if (take > 0)
                {
                    query = query.Take(take);
                }
                return await query.ToListAsync();

            }
            catch (Exception ex)
            {
                WriteException(ex, "GetAllAsyncFiltered");
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Paging over the descending order: skip = 20, take = 10 returns rows 21 to 30. Here Take
        /// is always applied, so take = 0 yields no rows, unlike the overload above.
        /// </summary>
        public async Task<IEnumerable<T>> GetAllAsyncDesc<T, TU>(Expression<Func<T, bool>> filter, Expression<Func<T, TU>> orderBy, int take, int skip) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var query = _db.Table<T>().Where(filter).OrderByDescending(orderBy).Skip(skip).Take(take);
                return await query.ToListAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, "GetAllAsyncFiltered");
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the first row matching the filter, or default(T) (null for classes) when none
        /// matches.
        /// </summary>
        public async Task<T> GetItemAsync<T>(Expression<Func<T, bool>> filter) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.Table<T>().Where(filter).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetItemAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Counts in SQL, without loading the rows.
        /// </summary>
        public async Task<int> CountAsync<T>(Expression<Func<T, bool>> filter) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.Table<T>().Where(filter).CountAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(CountAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// The caller shapes a fresh Table&lt;T&gt; query, for example adding Where or OrderBy. The
        /// delegate runs and the query executes while the lock is held.
        /// </summary>
        public async Task<IEnumerable<T>> GetItemsAsync<T>(Func<AsyncTableQuery<T>, AsyncTableQuery<T>> action) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var table = _db.Table<T>();
                return await action.Invoke(table).ToListAsync();
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetItemsAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// SQLite-net picks the table from the item's runtime type and returns the number of rows
        /// inserted.
        /// </summary>
        public async Task<int> InsertAsync(object item)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.InsertAsync(item);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(InsertAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// SQLite-net runs InsertAllAsync in a transaction by default, so a failing row rolls back
        /// the whole batch.
        /// </summary>
        public async Task<int> InsertAllAsync(IEnumerable<object> items)
        {
            await DbSemaphore.WaitAsync();
            var c = items.Count();
            try
            {
                return await _db.InsertAllAsync(items);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(InsertAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Each item is inserted or replaced by primary key in its own statement. A failure leaves
        /// the earlier items written.
        /// </summary>
        public async Task InsertOrReplaceAllAsync(IEnumerable<object> items)
        {
            await DbSemaphore.WaitAsync();
            var c = items.Count();
            try
            {
                foreach (var item in items)
                    await _db.InsertOrReplaceAsync(item);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(InsertOrReplaceAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Replaces the row with the same primary key, or inserts it if none exists.
        /// </summary>
        public async Task<int> InsertOrReplaceAsync(object item)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.InsertOrReplaceAsync(item);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(InsertOrReplaceAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Result columns are mapped to T's properties by name. Columns with no matching property
        /// are ignored.
        /// </summary>
        public async Task<IEnumerable<T>> QueryAsync<T>(string query, params object[] args) where T : new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.QueryAsync<T>(query, args);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(QueryAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Matches the row by primary key and returns the number of rows changed, 0 when no row has
        /// that key.
        /// </summary>
        public async Task<int> UpdateAsync(object item)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.UpdateAsync(item);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(UpdateAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Updates each item by primary key and returns the total number of rows changed.
        /// </summary>
        public async Task<int> UpdateAllAsync(IEnumerable<object> items)
        {
            await DbSemaphore.WaitAsync();
            try
            {
                return await _db.UpdateAllAsync(items);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(UpdateAllAsync));
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        private static void WriteException(Exception e, string methodName)
        {
        }

        /// <summary>
        /// The caller picks the query from the connection. The newest row by LastModificationDate
        /// is returned, or default(T) when the query is empty.
        /// </summary>
        public Task<T> FirstOrDefaultAsync<T>(Func<SQLiteAsyncConnection, AsyncTableQuery<T>> query) where T : TableBase, new()
        {
            return query(_db).OrderByDescending(y => y.LastModificationDate).Take(1).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Reads the ID column from a table named after T's class name, so it relies on the table
        /// name being the class name. Duplicate ids collapse into one set entry.
        /// </summary>
        public async Task<HashSet<int>> GetIds<T>() where T : IModelBase, new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var tableName = typeof(T).Name;

#pragma warning disable 618
                var table = (await _db.QueryAsync<Appointment>($"SELECT ID FROM [{tableName}]"))
                    .Select(x => x.Id);
#pragma warning restore 618

                return new HashSet<int>(table);
            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetLastUpdatedDate));
                // The failure is reported through LogHelper before the rethrow.
                LogHelper.ReportErrorOrSave(new MobileExceptionReport(new Exception("GetIds exception step", ex), "Android", "Test 2.13", DbName), false);
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Finds the greatest LastModificationDate in T's table with raw SQL. The step text records
        /// how far the method got and goes into the error report if a later call throws.
        /// </summary>
        public async Task<DateTime> GetLastUpdatedDate<T>() where T : IModelBase, new()
        {
            string step = "0";
            await DbSemaphore.WaitAsync();
            try
            {
                step = "1";
                var tableName = typeof(T).Name;

                if (_db == null)
                {
                    step = "2 _db is null";
                }
                else
                {
                    step = "2 ";
                }
#pragma warning disable 618
                // In SQLite, a bare column next to MAX takes its value from the row that holds the
                // maximum. So if the stored dates are an earlier and a later one, the later one is
                // returned.
                var table = (await _db.QueryAsync<T>($"SELECT LastModificationDate, Max(LastModificationDate) FROM [{tableName}]"))
                    .FirstOrDefault()?.LastModificationDate;
#pragma warning restore 618
                step = "3";
                // A null result becomes DateTime's default, its minimum value, which sorts before
                // any stored date.
                var toReturn = table ?? new DateTime();
                step = "4";
                return toReturn;


            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetLastUpdatedDate));
                LogHelper.ReportErrorOrSave(new MobileExceptionReport(new Exception("GetLastUpdatedDate exception step is " +step, ex), "Android", "Test 2.13", DbName), false);
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Same result as the table-wide overload, but over a caller-built query. It sorts
        /// descending and takes one row instead of using SQL MAX.
        /// </summary>
        public async Task<DateTime> GetLastUpdatedDate<T>(AsyncTableQuery<T> table) where T : IModelBase, new()
        {
            string step = "0";
            await DbSemaphore.WaitAsync();
            try
            {
                step = "1";
                var tableName = typeof(T).Name;

                if (_db == null)
                {
                    step = "2 _db is null";
                }
                else
                {
                    step = "2 ";
                }

                // The query is built by the caller, and the semaphore is held while it executes.
                var items = await table.OrderByDescending(y => y.LastModificationDate).Take(1).FirstOrDefaultAsync();

                step = "3";

                var toReturn = items?.LastModificationDate ?? new DateTime();
                step = "4";
                return toReturn;


            }
            catch (Exception ex)
            {
                WriteException(ex, nameof(GetLastUpdatedDate));
                LogHelper.ReportErrorOrSave(new MobileExceptionReport(new Exception("GetLastUpdatedDate exception step is " + step, ex), "Android", "Test 2.13", DbName), false);
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns LastModificationDate for the row whose named property equals id. For x =&gt;
        /// x.PatientId and id 42 the SQL ends in "WHERE PatientId = 42". With several matches, the
        /// first row SQLite returns is used, with no ordering.
        /// </summary>
        public async Task<DateTime> GetLastUpdatedDate<T>(Expression<Func<T, object>> exp, int id) where T : IModelBase, new()
        {
            await DbSemaphore.WaitAsync();
            try
            {
                var propertyName = GetPropertyName(exp);
                var tableName = typeof(T).Name;
                var cmdText = $"SELECT LastModificationDate FROM [{tableName}] WHERE {propertyName} = {id}";

#pragma warning disable 618
                var table = (await _db.QueryAsync<T>(cmdText))
                    .FirstOrDefault()?.LastModificationDate;
#pragma warning restore 618

                // Falls back to DateTime's minimum when no row matches.
                var toReturn = table ?? new DateTime();
                return toReturn;
            }
            catch (Exception ex)
            {
                WriteException(ex, "GetLastUpdatedDateExp");
                throw;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Because the lambda returns object, a value-type member such as an int is wrapped in a
        /// Convert node. So x =&gt; x.Id has a UnaryExpression body, while a string member is a
        /// plain MemberExpression. Any other body shape, such as a method call, throws
        /// InvalidCastException.
        /// </summary>
        static string GetPropertyName<TObject>(Expression<Func<TObject, object>> exp)
        {
            var memberCall = exp.Body as MemberExpression;
            if (memberCall != null)
            {
                return memberCall.Member.Name;
            }
            return ((MemberExpression)((UnaryExpression)exp.Body).Operand).Member.Name;
        }
    }
}
