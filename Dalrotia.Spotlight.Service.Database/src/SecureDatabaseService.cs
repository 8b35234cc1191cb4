/*
 * Keeps a LiteDB database entirely in a MemoryStream and stores it as one file encrypted with
 * Windows DPAPI at machine scope. Initialize reads and decrypts the file, retrying and reapplying
 * ACLs on access errors, then opens LiteDB over the stream. If opening fails it tries a LiteDB
 * upgrade through a temporary plain file, or else starts with an empty database. Flush and Dispose
 * encrypt the whole stream and rewrite the file under a lock; Flush then reopens LiteDB on the
 * same stream. Each save also writes a DPAPI-protected marker to settings, which is checked at
 * startup.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.DiskSpace;
using Dalrotia.Spotlight.Common.Utils.Retries;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using LiteDB;
using LiteDB.Engine;

namespace Dalrotia.Spotlight.Service.Database
{
    [ExportEx(typeof(ISecureDatabaseService))]
    public class SecureDatabaseService : DatabaseService, ISecureDatabaseService
    {
        private readonly IGlobalSettings _settings;
        private readonly IDelayAwaiterFactory _delayAwaiterFactory;

        /// <summary>
        /// Holds the whole database between saves; null means there is nothing to write, and
        /// SaveToFile returns early.
        /// </summary>
        private MemoryStream _memoryStream;

        /// <summary>
        /// Known plaintext for the settings marker; after decryption only its length is compared.
        /// </summary>
        private readonly byte[] _protectedDataDebugBytes = ASCIIEncoding.ASCII.GetBytes(nameof(ProtectedData));
        /// <summary>
        /// Default passed when reading the marker; a result of this length is taken to mean no
        /// marker is stored yet.
        /// </summary>
        private readonly byte[] _defaultBytes = new byte[2];
        /// <summary>
        /// Serializes reading and writing of the encrypted file between LoadFromFile and
        /// SaveToFile.
        /// </summary>
        private readonly object _fileLock = new object();

        /// <summary>
        /// Container constructor; DbFileName is left for Initialize to default, and the settings
        /// enable writing and checking the marker.
        /// </summary>
        [ImportingConstructor]
        public SecureDatabaseService(Lazy<ITelemetryServiceHost> telemetryService,
            IFileSystemBackend fileSystemBackend,
            IDiskSpaceProvider diskSpaceProvider,
            IRetryPolicyFactory retryPolicyFactory,
            IDelayAwaiterFactory delayAwaiterFactory,
            IGlobalSettings settings) : base(telemetryService, fileSystemBackend, diskSpaceProvider, retryPolicyFactory)
        {
            _delayAwaiterFactory = delayAwaiterFactory;
            _settings = settings;
        }

        /// <summary>
        /// Constructor for an explicit file without settings, so the marker is never written or
        /// verified.
        /// </summary>
        public SecureDatabaseService(string dbFileName,
            Lazy<ITelemetryServiceHost> telemetryService,
            IFileSystemBackend fileSystemBackend,
            IDiskSpaceProvider diskSpaceProvider,
            IRetryPolicyFactory retryPolicyFactory,
            IDelayAwaiterFactory delayAwaiterFactory) : base(dbFileName, telemetryService, fileSystemBackend, diskSpaceProvider, retryPolicyFactory, false)
        {
            _delayAwaiterFactory = delayAwaiterFactory;
        }

        public void Flush()
        {
            // Commit and dispose leave a complete image in the stream, which is then encrypted to
            // disk; reopening afterwards is needed, or Database would stay disposed for later
            // calls.
            TryDoLocked(() =>
            {
                if (Database != null)
                {
                    Database?.Commit();
                    Database?.Dispose();

                    SaveToFile();

                    InitializeDatabase();
                }

                return Maybe.Some(true);
            }, nameof(Flush));
        }

        protected override void Initialize()
        {
            // With no file name given, the database defaults to brain.dbs in the application path.
            DbFileName = DbFileName ?? Path.Combine(ProductDefinitions.AppPath, "brain.dbs");
            Logger.Debug("Initializing {FileName}...", Path.GetFileName(DbFileName));

            // The marker check runs before loading and only logs and reports; it never stops
            // initialization.
            VerifyProtectedDatabaseCheck();

            _memoryStream = LoadFromFileWithPermissionsCheck();

            try
            {
                // This is a global mapper setting, so empty strings stay empty instead of becoming
                // null for every LiteDB user in the process.
                BsonMapper.Global.EmptyStringToNull = false;

                InitializeDatabase();
                return;
            }
            catch (LiteException liteEx)
            {
                // On INVALID_DATABASE an upgrade is tried; if it fails, or for any other error,
                // control reaches the empty-database fallback below.
                if (liteEx.ErrorCode == LiteException.INVALID_DATABASE)
                {
                    if (TryToUpgradeAndLoad())
                        return;
                }
                else
                {
                    Logger.Error(liteEx, "Failed to initialize secure database, error code = {ErrorCode}", liteEx.ErrorCode);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to initialize secure database");
            }

            // The loaded contents are dropped and a fresh empty database is opened, which the next
            // save writes over the file.
            ReportInvalidDatabase();
            _memoryStream = null;
            InitializeDatabase();
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs before the stream is encrypted to disk and disposed.
            base.Dispose(disposing);

            if (disposing)
            {
                SaveToFile();

                _memoryStream?.Dispose();
            }
        }

        protected override bool IsValidDatabase()
        {
            return IsSecureDatabase();
        }

        private void InitializeDatabase()
        {
            // Creates an empty stream when nothing was loaded or after the fallback reset.
            if (_memoryStream == null)
            {
                _memoryStream = new MemoryStream();
            }

            Database = new LiteDatabase(_memoryStream);
            // Dates read back from the database come out as UTC rather than local time.
            Database.Pragma(Pragmas.UTC_DATE, true);

            Logger.Debug("Database has been successfully initialized.");
        }

        private bool TryToUpgradeAndLoad()
        {
            var result = false;
            // The upgrade runs against a file connection, so the decrypted bytes are written
            // unencrypted to a .tmp file beside the database and removed afterwards.
            var tempDbFileName = DbFileName + ".tmp";

            try
            {
                var bytes = _memoryStream.ToArray();
                File.WriteAllBytes(tempDbFileName, bytes);
                // Replaced here so that only the upgraded bytes, read back below, end up in the
                // stream.
                _memoryStream = new MemoryStream();

                Logger.Debug("Failed to open database, trying to upgrade it...");

                var connectionString = new ConnectionString
                {
                    Filename = tempDbFileName,
                    Upgrade = true,
                    ReadOnly = ReadOnly
                };

                // Opening with Upgrade set converts the temp file; the instance is disposed at
                // once because only that conversion is wanted.
                using (var _ = new LiteDatabase(connectionString))
                {
                }

                Logger.Information("Database structure has been successfully upgraded.");

                DeleteBackupOf(tempDbFileName);

                bytes = File.ReadAllBytes(tempDbFileName);
                _memoryStream.Write(bytes, 0, bytes.Length);
                InitializeDatabase();

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to upgrade secure database");
            }

            // The temp file is removed whether or not the upgrade succeeded; a failure here is
            // only logged.
            try
            {
                if (File.Exists(tempDbFileName))
                {
                    File.Delete(tempDbFileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to delete temporary database file");
            }

            return result;
        }

        private MemoryStream LoadFromFileWithPermissionsCheck()
        {
            // Access denied reapplies ACLs via RestrictAcl and retries, or gives up if that fails;
            // any other exception, including a decryption error, is logged and retried, with an
            // exponential backoff delay between attempts.
            var maybeStream = RetryPolicyFactory
                .Create(5)
                .Handle<UnauthorizedAccessException>(ex =>
                {
                    Logger.Debug("Try to grant permissions to secure database");

                    if (!FileSystemSecurityHelper.RestrictAcl(DbFileName))
                        return ExceptionHandlingOutcome.Fail;

                    return ExceptionHandlingOutcome.Retry;
                })
                .Handle<Exception>(ex =>
                {
                    Logger.Warning(ex, "Can't read secure database");
                    return ExceptionHandlingOutcome.Retry;
                })
                .WithDelay(_delayAwaiterFactory.CreateExponentialBackoffDelay(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(2), TimeSpan.FromMilliseconds(50)))
                .Run(() => LoadFromFile());

            // When no stream is obtained, the failure is reported and an empty stream is returned,
            // so startup continues with an empty database.
            return maybeStream.Match(
                    some: some => some,
                    none: () =>
                    {
                        Logger.Error("Can't read secure database");
                        ReportInvalidDatabase();
                        
                        return new MemoryStream();
                    });
        }

        private MemoryStream LoadFromFile()
        {
            var memoryStream = new MemoryStream();

            // A missing file yields an empty stream, which means a new empty database.
            if (!File.Exists(DbFileName))
                return memoryStream;

            Logger.Debug("Reading secure database");

            lock (_fileLock)
            {
                var bytes = File.ReadAllBytes(DbFileName);
                // A zero-length file is logged and then treated like a missing one.
                if (bytes.Length == 0)
                {
                    Logger.Error("Secure database has zero length");
                    return memoryStream;
                }

                Logger.Debug("Read secure database file (len: {Length})", bytes.Length);

                // LocalMachine scope lets any account on this machine decrypt the file, but bytes
                // protected on another machine fail here.
                bytes = ProtectedData.Unprotect(bytes, null, DataProtectionScope.LocalMachine);
                memoryStream.Write(bytes, 0, bytes.Length);
            }

            return memoryStream;
        }

        private void SaveToFile([CallerMemberName] string source = "")
        {
            // Before initialization has created a stream there is nothing to save.
            if (_memoryStream == null)
            {
                return;
            }

            Logger.Debug("Saving secure database (len: {Length}, src: {Source})", _memoryStream.Length, source);

            lock (_fileLock)
            {
                // The entire stream is encrypted and the file rewritten on each save; ACLs are
                // reapplied afterwards and the marker refreshed.
                var bytes = ProtectedData.Protect(_memoryStream.ToArray(), null, DataProtectionScope.LocalMachine);
                File.WriteAllBytes(DbFileName, bytes);
                FileSystemSecurityHelper.RestrictAcl(DbFileName);

                SaveProtectedDatabaseCheck();
            }
        }

        private void SaveProtectedDatabaseCheck()
        {
            // Without settings, as with the second constructor, no marker is kept.
            if (_settings == null)
            {
                return;
            }

            try
            {
                var protectedCheck = ProtectedData.Protect(_protectedDataDebugBytes, null, DataProtectionScope.LocalMachine);
                _settings.Write(SettingsSections.StealthSection, "DatabaseCheck", protectedCheck);

                Logger.Debug("Wrote secure database check");
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Secure database check save failed");
            }
        }

        private void VerifyProtectedDatabaseCheck()
        {
            if (_settings == null)
            {
                return;
            }

            try
            {
                var protectedCheck = _settings.Read<byte[]>(SettingsSections.StealthSection, "DatabaseCheck", _defaultBytes);
                // A first run gets the 2-byte default back and returns here, because no marker
                // exists yet.
                if (protectedCheck.Length == _defaultBytes.Length)
                {
                    return;
                }

                // Unprotecting fails for a marker protected on another machine; this and any other
                // failure is sent to telemetry and logged, never rethrown.
                var unprotectedCheck = ProtectedData.Unprotect(protectedCheck, null, DataProtectionScope.LocalMachine);

                // Only the length of the decrypted marker is compared, not its bytes.
                if (unprotectedCheck.Length != _protectedDataDebugBytes.Length)
                {
                    throw new InvalidDataException($"Data length mismatch: {unprotectedCheck.Length}/{_protectedDataDebugBytes.Length}");
                }
            }
            catch (Exception ex)
            {
                TelemetryService.Value.Error(new TelemetryErrorArgs
                {
                    Component = GetType().Name,
                    Message = "Database check verify failed",
                    Exception = ex
                });

                Logger.Warning(ex, "Secure database check verify failed");
            }
        }
    }
}
