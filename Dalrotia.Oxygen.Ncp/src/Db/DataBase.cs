/*
 * Opens one shared LiteDB database file, ncpdb.db in an "ncp" folder under the configured storage
 * path, the first time LiteDatabase is read, and keeps it open until Close or Dispose. If opening
 * throws, the error is logged, the half-open state is cleared and CorruptDbDetectedEvent is raised
 * with the file path. The same exception is then rethrown to the caller.
 */
using System;
using System.IO;
using Dalrotia.Oxygen.Common;
using DryIocAttributes;
using LiteDB;


namespace Dalrotia.Oxygen.Ncp.Db
{
    [ExportEx(typeof(IDataBase), IfAlreadyExported = IfAlreadyExported.Keep)]
    [SingletonReuse]
    public class DataBase : IDataBase, IDisposable
    {
        private const string DbFolderName = "ncp";
        private const string DbFileName = "ncpdb.db";
        private readonly object _lock = new object();
        private readonly IOxygenConfiguration _config;
        /// <summary>
        /// Milliseconds; the storage classes read it through TimeOut and use it as their lock wait.
        /// </summary>
        private readonly int _timeOut = 60000;
        private ILiteDatabase _db;
        private string _dbPath;

        public event EventHandler<CorruptDbDetectedEventArgs> CorruptDbDetectedEvent;

        public DataBase(IOxygenConfiguration config)
        {
            _config = config;
        }

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            lock (_lock)
            {
                // Setting the field back to null lets a later read of LiteDatabase open the file
                // again.
                if (_db != null)
                {
                    _db.Dispose();
                    _db = null;
                }
            }
        }

        public ILiteDatabase LiteDatabase
        {
            get
            {
                Create();
                return _db;
            }
        }

        public string DbPath => _dbPath;
        public int TimeOut => _timeOut;

        private void Create()
        {
            // The path and folder are worked out on every read, so DbPath stays unset until
            // LiteDatabase has been read at least once.
            _dbPath = Path.Combine(_config.StoragePath, DbFolderName);
            Directory.CreateDirectory(_dbPath);
            var dbFile = Path.Combine(_dbPath, DbFileName);

            // corrupted database will be reported
            var noExceptionOnOpen = true;
            // The unlocked check is the fast path once the file is open. The second check inside
            // the lock stops two threads that both saw null from opening the file twice.
            if (_db != null)
                return;

            try
            {
                lock (_lock)
                {
                    if (_db != null)
                        return;

                    _db = new LiteDatabase(new ConnectionString {Filename = dbFile});
                }

                return;
            }
            catch (Exception e)
            {
                noExceptionOnOpen = false;
                _config.Logger.Error(e, "Corrupted Db Detected");
                Close();
                throw;
            }
            finally
            {
                // Any exception while opening is reported here as a corrupt database. This runs
                // after the catch has logged and closed, while the rethrown exception is still on
                // its way to the caller.
                if (!noExceptionOnOpen)
                    CorruptDbDetectedEvent?.Invoke(this, new CorruptDbDetectedEventArgs {DbPath = dbFile});
            }
        }
    }
}
