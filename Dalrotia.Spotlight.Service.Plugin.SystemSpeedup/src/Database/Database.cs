/*
 * Shares reference-counted database services, one DatabaseInstance per DatabaseType value, stored
 * as AppPath/<type>.db. GetDatabase opens or reuses the service and counts a reference; each call
 * is meant to be paired with ReleaseDatabase. When the count drops to zero, the service is
 * disposed at once or after a countdown task. A one-slot semaphore guards instance state, and a
 * reset event signalling disposal lets a writer blocked by an open read-only service retry once it
 * closes.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Database;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database
{
   /// <summary>
   /// DatabaseInstance
   /// </summary>
   internal sealed class DatabaseInstance : IDatabaseInstance
   {
      private readonly string _databasePath;
      private readonly IDatabaseServiceFactory _databaseServiceFactory;
      private readonly ITaskRunner _taskRunner;
      /// <summary>
      /// Count of 1 makes this a mutex for DatabaseService, _referenceCount, _isReadOnly and the
      /// countdown fields; they change only inside WithLock or WithLockAsync.
      /// </summary>
      private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
      /// <summary>
      /// Set by DisposeDatabase and reset when a new service is created; OpenDatabase waits on it
      /// to retry a write open.
      /// </summary>
      private readonly ManualResetEventSlim _databaseDisposedEvent = new ManualResetEventSlim(false);
      private readonly ILogger _logger = LoggerFactory.GetLogger(typeof(DatabaseInstance), Dalrotia.Spotlight.Common.Utils.Logging.Component.SystemSpeedup);

      /// <summary>
      /// Non-null while a delayed release is pending, so later releases extend it instead of
      /// starting another.
      /// </summary>
      private Task _countdownReleaseTask;
      private TimeSpan _countdownTimeLeft;
      private int _referenceCount = 0;
      private bool _isReadOnly = false;

      public DatabaseInstance(DatabaseType type, string path, IDatabaseServiceFactory databaseServiceFactory, ITaskRunner taskRunner)
      {
         this.DatabaseType = type;
         _databasePath = path;
         _databaseServiceFactory = databaseServiceFactory;
         _taskRunner = taskRunner;
      }

      public DatabaseType DatabaseType { get; }

      public IDatabaseService DatabaseService { get; private set; }

      public void OpenDatabase(bool readOnly)
      {
         _logger.Debug("Opening database {Type} (readonly: {ReadOnly})", this.DatabaseType, readOnly);

         bool isDatabaseAvailable = true;
         _semaphore.WithLock(() =>
         {
            // A read-only caller can share a writable service, but a writer cannot share a service
            // created read-only, so it must wait for that one to be disposed.
            if (this.DatabaseService != null && _isReadOnly && !readOnly)
            {
               isDatabaseAvailable = false;
               return;
            }

            if (this.DatabaseService == null)
            {
               this.InitializeDatabase(readOnly);
            }

            // Counting a reference also stops a pending countdown from disposing, since the
            // countdown checks the count at its end.
            _referenceCount++;
         });

         while (!isDatabaseAvailable)
         {
            _logger.Debug("Waiting until database is available");
            if (!_databaseDisposedEvent.Wait(TimeSpan.FromSeconds(15)))
            {
               _logger.Error("Exceeded timeout waiting for available database");
               // On timeout a reference is still taken and DatabaseService may be null or still
               // read-only.
               _semaphore.WithLock(() => { _referenceCount++; });
               return;
            }

            // Cleared so a later iteration waits for a new disposal instead of passing straight
            // through.
            _databaseDisposedEvent.Reset();
            _semaphore.WithLock(() =>
            {
               // Another caller reopened read-only between the signal and the lock, so keep
               // waiting.
               if (this.DatabaseService != null && _isReadOnly)
               {
                  return;
               }

               // If a writable service already exists it is shared; otherwise a writable one is
               // created.
               if (this.DatabaseService == null)
               {
                  this.InitializeDatabase(false);
               }

               _referenceCount++;
               isDatabaseAvailable = true;
            });
         }
      }

      public void ReleaseDatabase(TimeSpan delay)
      {

         _semaphore.WithLock(() =>
         {
            _logger.Debug("Starting to release database (reference count {ReferenceCount}, delay {Delay})", _referenceCount, delay);
            // Surplus releases are ignored, so the count never goes below zero.
            if (_referenceCount <= 0)
            {
               return;
            }

            _referenceCount--;

            if (_referenceCount > 0)
            {
               return;
            }

            // Skips the countdown; DisposeDatabase returns early if no service exists.
            if (delay == TimeSpan.Zero || _databaseDisposedEvent.IsSet)
            {
               _logger.Debug("Disposing database without delay");
               this.DisposeDatabase();
            }
            else
            {
               if (_countdownReleaseTask != null)
               {
                  // Keeps the longer remaining time: 2 s left and a 5 s release gives 5 s, a 1 s
                  // release leaves 2 s.
                  _countdownTimeLeft = _countdownTimeLeft > delay ? _countdownTimeLeft : delay;
               }
               else
               {
                  _countdownTimeLeft = delay;
                  _countdownReleaseTask = _taskRunner.RunOnThreadPoolThread(this.ReleaseDatabaseAfterCountdown);
               }
            }
         });
      }

      public void Dispose()
      {
         // The service is dropped under the lock before the event it signals is disposed.
         _semaphore.WithLock(this.DisposeDatabase);
         _databaseDisposedEvent?.Dispose();
      }

      private void InitializeDatabase(bool isReadOnly)
      {
         // Disposing here sets the event, which the reset below clears again.
         if (this.DatabaseService != null)
         {
            _logger.Error("Trying to create new database even though old one exists");
            this.DisposeDatabase();
         }

         _logger.Debug("Creating new database");
         // A pending countdown then ends on its next tick; because the opener counted a reference,
         // it does not dispose the new service.
         _countdownTimeLeft = TimeSpan.Zero;
         _databaseDisposedEvent.Reset();
         this.DatabaseService = _databaseServiceFactory.CreateDatabaseService(_databasePath, isReadOnly);
         _isReadOnly = isReadOnly;
      }

      private async Task ReleaseDatabaseAfterCountdown()
      {
         _logger.Debug("Starting countdown to release database");
         // Each tick subtracts 250 ms before waiting 250 ms: a 1 s delay takes four ticks, and 300
         // ms rounds up to two ticks, 500 ms.
         TimeSpan delta = TimeSpan.FromMilliseconds(250); //Dispose status of Database is checked every 250 ms
         bool shouldWait = true;

         while (shouldWait)
         {
            await _semaphore.WithLockAsync(() =>
            {
               _countdownTimeLeft = _countdownTimeLeft.Add(-delta);
               shouldWait = _countdownTimeLeft > TimeSpan.Zero;
            });
            await _taskRunner.Delay(delta, CancellationToken.None);
         }

         await _semaphore.WithLockAsync(() =>
         {
            // Disposes only if nobody reopened during the countdown.
            if (_referenceCount == 0)
            {
               this.DisposeDatabase();
            }

            // Cleared so the next release to zero starts a fresh countdown.
            _countdownReleaseTask = null;
         });
      }

      private void DisposeDatabase()
      {
         // Makes disposal idempotent, so repeated releases and Dispose are harmless.
         if (this.DatabaseService == null)
         {
            return;
         }

         _logger.Debug("Disposing database");
         try
         {
            this.DatabaseService.Dispose();
         }
         catch (ObjectDisposedException)
         {
            // nothing to do (database was already disposed)
         }
         finally
         {
            // Runs even when Dispose throws something other than ObjectDisposedException, so
            // waiters are still signalled while that exception propagates.
            this.DatabaseService = null;
            _databaseDisposedEvent.Set();
         }
      }
   }

   /// <summary>
   /// Database provider
   /// </summary>
   [ExportEx(typeof(IDatabaseProvider))]
   public class DatabaseProvider : IDatabaseProvider
   {
      private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof(DatabaseProvider), Dalrotia.Spotlight.Common.Utils.Logging.Component.SystemSpeedup);

      private readonly List<IDatabaseInstance> _instances = new List<IDatabaseInstance>();

      public DatabaseProvider(IDatabaseServiceFactory databaseServiceFactory, ITaskRunner taskRunner)
      {
         // Instances are created eagerly for each enum value, but a service is opened only on the
         // first GetDatabase.
         foreach (DatabaseType database in Enum.GetValues(typeof(DatabaseType)))
         {
            this._instances.Add(new DatabaseInstance(database, this.GetDatabasePath(database), databaseServiceFactory, taskRunner));
         }
      }

      /// <summary>
      /// Gets a database for a specific <see cref="DatabaseType"/>  
      /// </summary>
      /// <param name="database">The specific database</param>
      /// <param name="readOnly">database open in readonly mode</param>
      public IDatabaseService GetDatabase(DatabaseType database, bool readOnly = false)
      {
         var dbInstance = this._instances.Find(it => it.DatabaseType == database);
         Logger.Verbose("Get database for {DatabaseType}", database);
         dbInstance.OpenDatabase(readOnly);

         // A reference was counted even on the timeout path, so the caller releases regardless of
         // what this returns.
         return dbInstance.DatabaseService;
      }

      /// <inheritdoc/>
      public void ReleaseDatabase(DatabaseType database)
      {
         // A zero delay disposes the service as soon as the last reference is returned.
         this.ReleaseDatabase(database, TimeSpan.Zero);
      }

      /// <summary>
      /// Returns the Databse to the provider. When all the references are returned, and delay is not zero, a countdown is started,
      /// after countdown is over the database will be disposed.
      /// </summary>
      /// <param name="database">The database to return</param>
      /// <param name="delay">Delay TimeSpan, if zero database will be disposed immediately</param>
      public void ReleaseDatabase(DatabaseType database, TimeSpan delay)
      {
         var dbInstance = this._instances.Find(it => it.DatabaseType == database);
         Logger.Verbose("Release database for {DatabaseType}", database);
         dbInstance.ReleaseDatabase(delay);
      }

      #region dispose

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            // ObjectDisposedException from one instance does not stop the rest; other exceptions
            // end the loop.
            foreach (var it in this._instances)
            {
               try
               {
                  it.Dispose();
               }
               catch (ObjectDisposedException)
               {
                  // nothing to do (maybe database was already disposed before)
               }
            }
         }
      }
      #endregion

      protected virtual string GetDatabasePath(DatabaseType database)
      {
         // Uses the enum name, for example value X gives AppPath/X.db. Being virtual and called
         // from the constructor, an override runs before a derived constructor body.
         return Path.Combine(ProductDefinitions.AppPath, $"{database}.db");
      }
   }
}
