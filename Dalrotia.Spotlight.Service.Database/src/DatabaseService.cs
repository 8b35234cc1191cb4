/*
 * Serialises access to one LiteDB file behind a lock on each instance and opens the file lazily,
 * the first time an operation needs it. Every collection operation runs through TryDoLocked and
 * calls CheckDatabase first. Any exception is logged and becomes an empty list or false for the
 * caller. Opening rejects secure .dbs files, deletes a zero-length file and makes room on the
 * disk. It then makes up to nine delayed attempts, upgrading an old format once or deleting an
 * unreadable file between them. CollectionExists runs under a retry policy that can dispose and
 * reopen the database once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Retries;
using DryIocAttributes;
using LiteDB;
using LiteDB.Engine;
using Serilog;

namespace Dalrotia.Spotlight.Service.Database;

[ExportEx(typeof(IDatabaseService))]
public class DatabaseService : IDatabaseService, IDisposable
{
    /// <summary>
    /// Disk space required before opening when neither the database file nor its log file has any
    /// length yet.
    /// </summary>
    public const long ExpectedMaxDatabaseSize = 10 * 1024 * 1024; // 10MB
    /// <summary>
    /// Compared with IOException.HResult so that a file locked by another process is logged as a
    /// warning rather than an error.
    /// </summary>
    private const int SharingViolationError = unchecked((int)0x80070020);
    
    /// <summary>
    /// Guards Database: opening, disposing and every operation take it. C# locks are re-entrant, so
    /// nested calls from CheckDatabase, Initialize and Dispose on the same thread do not deadlock.
    /// </summary>
    private readonly object _databaseLockObject = new();
    private readonly IFileSystemBackend _fileSystemBackend;
    private readonly IDiskSpaceProvider _diskSpaceProvider;
    
    /// <summary>
    /// Starts at MinValue so the first IO failure is always logged in full with the locking
    /// process.
    /// </summary>
    private DateTime _lastIoErrorLogged = DateTime.MinValue;

    public string DbFileName { get; protected set; }
    protected ILogger Logger { get; }
    protected Lazy<ITelemetryServiceHost> TelemetryService { get; }
    protected IRetryPolicyFactory RetryPolicyFactory { get; }
    protected bool ReadOnly { get; }

    /// <summary>
    /// Null until OpenDatabase succeeds and again after Dispose, which is what CheckDatabase tests.
    /// </summary>
    protected LiteDatabase Database { get; set; }
    
    /// <summary>
    /// Leaves DbFileName null, so Initialize falls back to brain.db under the application path.
    /// </summary>
    [ImportingConstructor]
    public DatabaseService(Lazy<ITelemetryServiceHost> telemetryService, IFileSystemBackend fileSystemBackend, IDiskSpaceProvider diskSpaceProvider, 
        IRetryPolicyFactory retryPolicyFactory)
    {
        TelemetryService = telemetryService;
        _fileSystemBackend = fileSystemBackend;
        _diskSpaceProvider = diskSpaceProvider;
        RetryPolicyFactory = retryPolicyFactory;
        Logger = LoggerFactory.GetLogger(GetType());
    }

    /// <summary>
    /// Used by DatabaseServiceFactory to bind a specific file and read-only mode.
    /// </summary>
    public DatabaseService(string dbFileName, Lazy<ITelemetryServiceHost> telemetryService, IFileSystemBackend fileSystemBackend, IDiskSpaceProvider diskSpaceProvider, IRetryPolicyFactory retryPolicyFactory, bool readOnly = false) : this(telemetryService, fileSystemBackend, diskSpaceProvider, retryPolicyFactory)
    {
        DbFileName = dbFileName;
        ReadOnly = readOnly;
    }


    public List<string> GetCollectionNames()
    {
        return TryDoLocked<List<string>>(() =>
        {
            return !CheckDatabase()
                ? Maybe.None
                : Database.GetCollectionNames().ToList();
        }, "GetCollectionNames").ValueOr(new List<string>());
    }

    public List<T> GetCollection<T>(string collectionName)
    {
        return TryDoLocked<List<T>>(() =>
        {
            return !CheckDatabase() || !CollectionExists(collectionName)
                ? Maybe.None
                : Database.GetCollection<T>(collectionName).FindAll().ToList();
        }, $"GetCollection from collection {collectionName}").ValueOr(new List<T>());
    }

    public List<T> Find<T>(string collectionName, Expression<Func<T, bool>> expression)
    {
        return TryDoLocked<List<T>>(() =>
        {
            return !CheckDatabase() || !CollectionExists(collectionName)
                ? Maybe.None
                : Database.GetCollection<T>(collectionName).Find(expression).ToList();
        }, $"Find from collection {collectionName}").ValueOr(new List<T>());
    }

    /// <summary>
    /// Drops any existing collection before inserting, so afterwards the collection holds exactly
    /// the given items.
    /// </summary>
    public bool CreateOrRewriteCollection<T>(string collectionName, IEnumerable<T> items)
    {
        return TryDoLocked<bool>(() =>
        {
            if (!CheckDatabase())
            {
                return false;
            }
            
            if (CollectionExists(collectionName))
            {
                Database.DropCollection(collectionName);
            }

            Database.GetCollection<T>(collectionName).InsertBulk(items);
            return true;
        }, $"{nameof(CreateOrRewriteCollection)} {collectionName} items({items})").ValueOr(false);
    }

    public bool UpdateOrInsertList<T>(string collectionName, IEnumerable<T> items)
    {
        return TryDoLocked<bool>(() =>
        {
            if (!CheckDatabase())
            {
                return false;
            }
            
            // The boolean is not used; the call still runs CollectionExists'
            // ObjectDisposedException recovery before the upsert.
            CollectionExists(collectionName);
            Database.GetCollection<T>(collectionName).Upsert(items);
            return true;
        }, $"{nameof(UpdateOrInsertList)} into collection {collectionName} items({items})").ValueOr(false);
    }

    public bool UpdateOrInsert<T>(string collectionName, T item)
    {
        return TryDoLocked<bool>(() =>
        {
            if (!CheckDatabase())
            {
                return false;
            }
            
            CollectionExists(collectionName);
            Database.GetCollection<T>(collectionName).Upsert(item);
            return true;
        }, $"{nameof(UpdateOrInsert)} into collection {collectionName} item({item})").ValueOr(false);
    }

    /// <summary>
    /// The int id is passed to LiteDB as the document _id; false covers a missing database, a
    /// missing collection or no matching document.
    /// </summary>
    public bool Delete<T>(string collectionName, int id)
    {
        return TryDoLocked<bool>(() =>
        {
            return CheckDatabase()
                ? CollectionExists(collectionName)
                    ? Database.GetCollection<T>(collectionName).Delete(id)
                    : false
                : false;
        }, $"{nameof(Delete)} id {id} from collection: {collectionName}").ValueOr(false);
    }

    public bool Delete<T>(string collectionName, Expression<Func<T, bool>> expression)
    {
        return TryDoLocked<bool>(() =>
        {
            return CheckDatabase()
                ? CollectionExists(collectionName)
                    ? Database.GetCollection<T>(collectionName).DeleteMany(expression) > 0
                    : false
                : false;
        }, $"Delete collection: {collectionName}").ValueOr(false);
    }

    /// <summary>
    /// A missing collection counts as already deleted and returns true, including when
    /// CollectionExists could not complete its check.
    /// </summary>
    public bool DeleteCollection(string collectionName)
    {
        return TryDoLocked<bool>(() =>
        {
            return CheckDatabase()
                ? !CollectionExists(collectionName)
                    ? true
                    : Database.DropCollection(collectionName)
                : false;
        }, $"{nameof(DeleteCollection)} {collectionName}").ValueOr(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Rebuilds the file to reclaim free pages. It does not call CheckDatabase, and the TryDoLocked
    /// result is discarded, so failures show only in the log.
    /// </summary>
    public void Shrink()
    {
        TryDoLocked<bool>(() =>
        {
            Database.Rebuild();
            return true;
        }, "Shrink");
    }

    /// <summary>
    /// Takes the lock so that disposal cannot interleave with a running operation; setting Database
    /// to null lets CheckDatabase reopen later.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Logger.Verbose("Disposing LiteDatabase instance");
            lock (_databaseLockObject)
            {
                Database?.Dispose();
                Database = null;
            }
        }
    }

    /// <summary>
    /// Opens the database at most once while Database stays non-null; on failure Database remains
    /// null and the next operation tries again.
    /// </summary>
    protected virtual void Initialize()
    {
        if (DbFileName == null)
        {
            DbFileName = Path.Combine(ProductDefinitions.AppPath, "brain.db");
        }
        
        Logger.Debug("Initializing {FileName}...", Path.GetFileName(DbFileName));

        // always store in database unqualified text as is (without null reference)
        BsonMapper.Global.EmptyStringToNull = false;

        // The null check is made under the lock, so two threads cannot both open the file.
        lock (_databaseLockObject)
        {
            if (Database != null)
            {
                return;
            }
            
            if (!OpenDatabase())
            {
                return;
            }
            
            // always force dates in UTC
            Database.Pragma("UTC_DATE", true);
        }
    }

    /// <summary>
    /// Sent before an unreadable file is deleted, so the loss is visible in telemetry.
    /// </summary>
    protected void ReportInvalidDatabase()
    {
        var fileName = Path.GetFileName(DbFileName);

        TelemetryService.Value.Error(new TelemetryErrorArgs
        {
            Component = GetType().Name,
            Message = "Invalid database",
            Exception = new Exception($"Failed to read {fileName}")
        });
        
        Logger.Debug("Database {FileName} is reported as invalid", fileName);
    }

    /// <summary>
    /// Example: C:\data\brain.db gives C:\data\brain-backup.db. A missing backup is not an error
    /// for File.Delete, and other failures are only logged.
    /// </summary>
    protected void DeleteBackupOf(string fileName)
    {
        var directory = Path.GetDirectoryName(fileName) ?? string.Empty;
        var name = Path.GetFileNameWithoutExtension(fileName);
        var extension = Path.GetExtension(fileName);
        var backupFile = Path.Combine(directory, $"{name}-backup{extension}");
        
        try
        {
            File.Delete(backupFile);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to delete a backup of {FileName}", fileName);
        }
    }

    /// <summary>
    /// Returns whether a database is open, opening it first if needed; callers treat false as
    /// "nothing to read" or a failed write.
    /// </summary>
    protected bool CheckDatabase()
    {
        if (Database != null)
        {
            return true;
        }
        
        if (Database is null)
        {
            Initialize();
        }

        return Database != null;
    }

    /// <summary>
    /// Callers pass a lambda whose List or bool result converts to Maybe; the exception path yields
    /// Maybe.None, which each caller maps through ValueOr to its default.
    /// </summary>
    protected Maybe<T> TryDoLocked<T>(Func<Maybe<T>> action, string operation)
    {
        try
        {
            lock (_databaseLockObject)
            {
                return action.Invoke();
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to do {Operation}", operation);
        }

        return Maybe.None;
    }

    /// <summary>
    /// Derived types can override this to accept other files; here a secure .dbs file stops opening
    /// before any attempt.
    /// </summary>
    protected virtual bool IsValidDatabase()
    {
        // regular service can't convert a secure database 
        if (IsSecureDatabase())
        {
            Logger.Error("Opening of {DbFileName} is not allowed with regular database service", DbFileName);
            return false;
        }

        return true;
    }

    protected bool IsSecureDatabase()
    {
        return DbFileName.EndsWith(".dbs", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Try to open a database, deleting it if needed and handling database upgrade if requested.
    /// </summary>
    private bool OpenDatabase()
    {
        // Each precheck that fails ends the open with no attempt and no IO error log.
        if (!IsValidDatabase() 
            || !CheckAndDeleteZeroLengthDatabaseFile()
            || !CheckAndFreeSpace())
        {
            return false;
        }

        var upgrade = false;
        var stopTrying = false;

        // between nine attempts allow up to about 100 seconds (for antivirus products to scan the database)
        for (var i = 0; i < 9; i++)
        {
            // Delays are 500·i² ms for i = 0..8: 0, 0.5, 2, 4.5, 8, 12.5, 18, 24.5 and 32 s,
            // totalling 102 s. A true upgrade flag set by one attempt carries into the next.
            if (TryToOpenDatabase(TimeSpan.FromMilliseconds(500 * i * i), ref upgrade, ref stopTrying))
            {
                return true;
            }

            if (stopTrying)
            {
                return false;
            }
        }

        // Reached only when all nine attempts failed and none of them set stopTrying, whatever the
        // failure was.
        LogIoError();
        return false;
    }

    /// <summary>
    /// Counts the main file and its log file: brain.db and brain-log.db at 3 MB together need 6 MB
    /// free; if both are missing or empty, 10 MB are required.
    /// </summary>
    private long GetRequiredSpace()
    {
        var fileNames = new[] { DbFileName, DbFileName.Replace(".db", "-log.db") };
        
        try
        {
            var currentLength = fileNames.Sum(fileName => File.Exists(fileName) ? new FileInfo(fileName).Length : 0);
            return currentLength > 0 ? currentLength * 2 : ExpectedMaxDatabaseSize;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to get current database size");
            return ExpectedMaxDatabaseSize;
        }
    }

    /// <summary>
    /// Logs at most one full error every ten minutes, naming the first process found locking the
    /// file; calls in between log only a short warning.
    /// </summary>
    private void LogIoError()
    {
        // avoid spamming logs
        if (DateTime.UtcNow - _lastIoErrorLogged < TimeSpan.FromMinutes(10))
        {
            Logger.Warning("Failed to open database due to an IO error");
            return;
        }
        
        // error: failed to open database probably because it is locked by another process
        Process process = null;
        
        try
        {
            // The lookup may throw or find nothing; either way the error is still logged, naming
            // NULL.
            process = ProcessUtils.GetProcessesLockingFile(DbFileName).FirstOrDefault();
        }
        catch (Exception ex)
        {
            Logger.Warning("Can't get the process that is locking the file, error: {Message}", ex.Message);
        }
        
        Logger.Error("Failed to open database due to an IO error (locked by {ProcessName})", process?.ProcessName ?? "NULL");
        _lastIoErrorLogged = DateTime.UtcNow;
    }

    /// <summary>
    /// Returns true only when InitializeDatabase succeeds. Each catch decides, through the ref
    /// flags, whether the next attempt upgrades the file or the loop stops.
    /// </summary>
    private bool TryToOpenDatabase(TimeSpan delay, ref bool upgrade, ref bool stopTrying)
    {
        try
        {
            Thread.Sleep(delay);
            InitializeDatabase(upgrade);
            return true;
        }
        catch (IOException ex)
        {
            Logger.Warning("Can't open {FileName}, error: {Message}", Path.GetFileName(DbFileName), ex.Message);

            // A missing directory is created so the next attempt can create the file; if creation
            // returns null, retrying cannot help.
            if (FileUtils.CreateDirectory(Path.GetDirectoryName(DbFileName)) == null)
            {
                stopTrying = true;
            }
        }
        catch (LiteException ex)
        {
            HandleLiteException(ex, ref upgrade, ref stopTrying);
        }
        catch (UnauthorizedAccessException ex)
        {
            Logger.Warning(ex, "Missing permissions to open database");
            
            // After permissions are changed, the next attempt retries the open; stopTrying is left
            // unchanged either way.
            if (FileSystemSecurityHelper.RestrictAcl(DbFileName))
            {
                Logger.Information("Permissions have been successfully granted");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to initialize database");
            ReportInvalidDatabase();
            
            // Deleting the unreadable file lets the next attempt create a fresh one; if it cannot
            // be deleted, the loop stops.
            if (!DeleteDatabase(DbFileName))
            {
                stopTrying = true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// First INVALID_DATABASE: set upgrade and return, so the next attempt opens with Upgrade. Any
    /// later LiteException reports the file as invalid, deletes it and clears upgrade; secure files
    /// stop instead and are never deleted.
    /// </summary>
    private void HandleLiteException(LiteException ex, ref bool upgrade, ref bool stopTrying)
    {
        if (ex.ErrorCode == LiteException.INVALID_DATABASE && !upgrade)
        {
            Logger.Warning("Failed to open database, trying to upgrade it...");
            upgrade = true;
            return;
        }

        Logger.Error(ex, "Failed to initialize database, error code = {ErrorCode}", ex.ErrorCode);

        if (IsSecureDatabase())
        {
            stopTrying = true;
            return;
        }
        
        ReportInvalidDatabase();
        
        if (!DeleteDatabase(DbFileName))
        {
            stopTrying = true;
        }

        // Cleared so a freshly created file after deletion is opened without the upgrade option.
        upgrade = false;
    }

    /// <summary>
    /// Throws on failure, leaving the previous Database value; TryToOpenDatabase catches the
    /// exception.
    /// </summary>
    private void InitializeDatabase(bool upgrade)
    {
        // open database
        Database = new LiteDatabase(new ConnectionString
        {
            Filename = DbFileName,
            Upgrade = upgrade,
            ReadOnly = ReadOnly
        });

        if (upgrade)
        {
            Logger.Information("Database structure has been successfully upgraded.");
            
            // deleting is safe because the latest version has been read and upgraded
            DeleteBackupOf(DbFileName);
        }

        Logger.Debug("Database has been successfully initialized.");
    }

    /// <summary>
    /// Returns false only when the zero-length file exists but cannot be deleted; a missing file
    /// passes.
    /// </summary>
    private bool CheckAndDeleteZeroLengthDatabaseFile()
    {
        try
        {
            if (File.Exists(DbFileName) && new FileInfo(DbFileName).Length == 0)
            {
                Logger.Warning("Database has zero length");
                File.Delete(DbFileName);
            }

            return true;
        }
        catch (IOException ex) when (ex.HResult == SharingViolationError)
        {
            Logger.Warning(ex, "Failed to delete a zero length database file because it is locked");
            return false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to delete a zero length database file");
            return false;
        }
    }

    /// <summary>
    /// Returns false when the file is locked or deletion fails otherwise; callers then set
    /// stopTrying.
    /// </summary>
    private bool DeleteDatabase(string fileName)
    {
        try
        {
            Logger.Debug("Deleting invalid database {FileName}...", Path.GetFileName(fileName));
            File.Delete(fileName);
            return true;
        }
        catch (IOException ex) when (ex.HResult == SharingViolationError)
        {
            Logger.Warning(ex, "Failed to delete an invalid database file because it is locked");
            return false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to delete an invalid database file");
            return false;
        }
    }

    /// <summary>
    /// Called with the lock already held. Retries InvalidOperationException; on the first
    /// ObjectDisposedException it reopens the database before retrying and fails on the second; any
    /// other exception fails at once.
    /// </summary>
    private bool CollectionExists(string collectionName)
    {
        var isObjectDisposedHandled = false;
        
        var result = RetryPolicyFactory
            .Create(10)
            .Handle<ObjectDisposedException>(ex =>
            {
                Logger.Warning("ObjectDisposedException on checking if collection {Collection} exists", collectionName);

                // The first ObjectDisposedException disposes and reopens the database, then
                // retries; a second one ends the run so the loop cannot reopen forever.
                if (isObjectDisposedHandled)
                {
                    // ok we have hit it twice? give up
                    return ExceptionHandlingOutcome.Fail;
                }

                // Dispose and Initialize re-enter the lock this thread already holds; the retried
                // check then uses the new Database.
                Dispose(true);
                CheckAndFreeSpace();
                Initialize();
                
                isObjectDisposedHandled = true;
                return ExceptionHandlingOutcome.Retry;
            })
            .Handle<InvalidOperationException>(ex =>
            {
                Logger.Warning(ex, "InvalidOperationException on checking if collection {Collection} exists.", collectionName);
                return ExceptionHandlingOutcome.Retry;
            })
            .Handle<Exception>(ex =>
            {
                Logger.Warning(ex, "Error on checking if collection {Collection} exists", collectionName);
                return ExceptionHandlingOutcome.Fail;
            })
            .Run(() => Database.CollectionExists(collectionName));
        
        // A run that ends without a value is reported as false, which callers treat as a missing
        // collection.
        return result.Match(
            some => some,
            () =>
            {
                Logger.Error("Failed to check if collection exists");
                return false;
            });
    }

    /// <summary>
    /// Returns false when free space cannot be read, or when it is below the requirement and
    /// FreeUpSpace also fails.
    /// </summary>
    private bool CheckAndFreeSpace()
    {
        var requiredSpace = GetRequiredSpace();
        
        try
        {
            // Free space is measured on the root of the drive that holds DbFileName.
            if (_fileSystemBackend.GetDiskAvailableFreeSpace(Path.GetPathRoot(DbFileName)) < requiredSpace
                && !_diskSpaceProvider.FreeUpSpace(requiredSpace))
            {
                Logger.Error("Failed to free disk space for database");
                return false;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to check and free disk space for database");
            return false;
        }

        return true;
    }
}
