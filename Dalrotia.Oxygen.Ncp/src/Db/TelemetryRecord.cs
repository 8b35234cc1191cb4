/*
 * Stores TelemetryMessage records in the telemetry collection of a LiteDB database, with lookups
 * by id, a list of all ids, inserts and deletes. Each operation takes a ReaderWriterLock bounded
 * by the database's TimeOut: lookups share a reader lock, while Save and Remove take the writer
 * lock. The lock belongs to this instance, so it only orders calls made through the same
 * TelemetryRecord. Failures are logged and rethrown unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using LiteDB;
using Serilog;
using static Dalrotia.Common.Guards.Guard;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class TelemetryRecord : ITelemetryRecord
    {
        private const string CollectionName = "telemetry";
        private readonly IDataBase _db;
        private readonly ILogger _logger;
        private readonly IOxygenConfiguration _config;
        private readonly ReaderWriterLock _rwl;
        /// <summary>
        /// Timeout in milliseconds passed to every lock request; it is copied once from the
        /// database at construction.
        /// </summary>
        private readonly int _timeOut;

        public TelemetryRecord(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _logger = _config.Logger;
            _rwl = new ReaderWriterLock();
        }

        public bool Exists(string messageId)
        {
            NotNullOrEmpty(messageId, nameof(messageId));
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<TelemetryMessage>(CollectionName);
                // Shortcut: an empty collection answers false after logging, and skips FindById.
                if (col.Count() == 0) // No records found
                {
                    _logger.Information("Resource Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                // FindById returns null when no document has that id, which becomes false.
                return col.FindById(messageId) != null;
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, $"Exception reading telemetry");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public void Save(TelemetryMessage telemetryMessage)
        {
            NotNull(telemetryMessage, nameof(telemetryMessage));
            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<TelemetryMessage>(CollectionName);
                // LiteDB rejects a second insert with an id that is already present; that
                // exception is logged and rethrown, so Save does not replace an existing record.
                col.Insert(telemetryMessage);
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, $"Exception saving telemetry");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public TelemetryMessage Get(string messageId)
        {
            NotNullOrEmpty(messageId, nameof(messageId));
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<TelemetryMessage>(CollectionName);
                // Null when no record has this id, so callers must check the result.
                return col.FindById(messageId);
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, $"Exception getting telemetry");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public List<string> GetAllIds()
        {
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<TelemetryMessage>(CollectionName);
                var ids = new List<string>();

                // Ids are copied into a list while the reader lock is held, so the result stays
                // usable after the lock is released; an empty collection yields an empty list.
                foreach (var item in col.FindAll())
                {
                    ids.Add(item.MessageId);
                }

                return ids;
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, $"Exception getting telemetry IDs");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public void Remove(string messageId)
        {
            NotNullOrEmpty(messageId, nameof(messageId));

            // A missing id is only logged, and the delete below still runs. The check and the
            // delete hold separate locks, so the logged answer reflects the state just before the
            // writer lock is taken.
            if (!Exists(messageId))
            {
                _logger.Information("MessageId {MessageId} is not available to remove", messageId);
            }

            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<TelemetryMessage>(CollectionName);
                // Delete on an absent id reports false rather than failing, and that result is
                // ignored here.
                col.Delete(messageId);
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception, $"Exception deleting telemetry");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }
    }
}
