/*
 * Keeps message records in the "mcrecord" collection keyed by message id, and optional extras for
 * a message (timestamps, experiment name) in "mcrecordextension" under the same id. The
 * constructor opens the database and creates the indexes that field searches use. Reads take a
 * reader lock and writes take a writer lock on a per-instance ReaderWriterLock, each waiting up to
 * the database's TimeOut. That lock is reentrant for the thread that holds it, so SaveTimestamps
 * and SaveExperiment can call the locked get and save methods while already holding the writer
 * lock. A successful record save raises MessageSaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using LiteDB;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class MCRecord : IMCRecord
    {
        private const string CollectionName = "mcrecord";
        private const string ExtensionCollectionName = "mcrecordextension";
        private readonly IDataBase _db;
        private readonly IOxygenConfiguration _config;
        private readonly ReaderWriterLock _rwl;
        private readonly int _timeOut;

        private ILogger Logger => _config.Logger;

        public event EventHandler<MessageSavedEventArgs> MessageSaved;

        public MCRecord(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _rwl = new ReaderWriterLock();
            // Reading LiteDatabase here opens the file, so constructing this class fails if the
            // database cannot be opened.
            EnsureIndex();
        }


        public bool Exists(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);

                // An empty collection is treated as "not found" without doing a lookup.
                if (collection.Count() == 0)
                {
                    Logger.Information("MCRecordData collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                var existsInDb = collection.FindById(messageId) != null;

                return existsInDb;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in checking the existence of MCRecord");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public MCRecordData GetMCRecord(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);

                if (collection.Count() == 0)
                {
                    Logger.Information("MCRecordData collection {CollectionName} is empty", CollectionName);
                    return null;
                }

                // Returns null when no record has this id.
                return collection.FindById(messageId);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in getting MCRecord");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }


        /// <summary>
        ///     This method will return the list of all the documents/MC Records that match the criteria in the SearchCollection
        ///     format = {VariableName, value}, at least one pair should be there.
        /// </summary>
        /// <param name="searchCollection"></param>
        /// Dictionary<string,object>
        /// <returns> List of MCRecord Objects or empty list</returns>
        public List<MCRecordData> FindMCRecordList(IDictionary<string, object> searchCollection)
        {
            Guard.NotNull(searchCollection, nameof(searchCollection));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                // Stays null when the dictionary is empty, and a null query makes the method
                // return every record below.
                BsonExpression searchQuery = null;

                foreach (var pair in searchCollection)
                {
                    BsonExpression exp;

                    // The key "messageId" maps to the document id field; every other key is used
                    // as a field name unchanged.
                    if (pair.Key == "messageId")
                        exp = Query.EQ("_id", (dynamic) pair.Value);
                    else
                        exp = Query.EQ(pair.Key, (dynamic) pair.Value);

                    // Conditions are joined with AND; for example, {messageId: "m1", MessageState:
                    // 2} becomes _id = "m1" AND MessageState = 2.
                    searchQuery = searchQuery != null ? Query.And(searchQuery, exp) : exp;
                }

                Logger.Information("Expression formed is {BsonExpression}", searchQuery);

                var collection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);

                // An empty collection gives an empty list even when a query was built.
                if (collection.Count() == 0)
                {
                    Logger.Information("MCRecordData collection {CollectionName} is empty", CollectionName);
                    return new List<MCRecordData>();
                }

                if (searchQuery == null)
                {
                    Logger.Information("SearchQuery is Empty, Passing all the collection to caller");
                    return collection.FindAll().ToList();
                }

                return collection.Find(searchQuery).ToList();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in searching MCRecord");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public void SaveMCRecord(MCRecordData mcRecord)
        {
            Guard.NotNull(mcRecord, nameof(mcRecord));

            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);
                // Stores whole seconds since the Unix epoch in UTC, cut down by the cast; 90.7
                // seconds becomes 90. The upsert then inserts a new id or replaces the stored
                // record.
                mcRecord.MessageLocalUpdateTimeStamp =
                    (long) (DateTimeOffset.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                collection.Upsert(mcRecord);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception saving MCRecord");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }

            // Raised only after the lock is released, and only when the upsert succeeded, because
            // a failure rethrows before reaching this line.
            MessageSaved?.Invoke(this, new MessageSavedEventArgs {Message = mcRecord});
        }

        /// <summary>
        ///     This method will delete the message from the MCRECORD table along with the Extended data if available.
        /// </summary>
        /// <param name="messageId"></param>
        /// MessageId for the message to be deleted.
        /// <returns></returns>
        public bool DeleteMCRecord(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var mcRecordCollection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);

                // An empty record collection returns false without touching the extension
                // collection.
                if (mcRecordCollection.Count() == 0)
                {
                    Logger.Warning("MCRecord Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                // The returned status reflects only the main record; the result of the extension
                // delete is not used.
                var status = mcRecordCollection.Delete(messageId);

                var extCollection = _db.LiteDatabase.GetCollection<MCRecordExtension>(ExtensionCollectionName);

                if (extCollection.Count() == 0)
                {
                    Logger.Information("No extended data collection for message {MessageId}", messageId);
                    return status;
                }

                extCollection.Delete(messageId);
                Logger.Debug("Deleted extended data collection for message {MessageId}", messageId);

                return status;
            }
            catch (Exception e)
            {
                // Failures are logged and reported as false rather than rethrown.
                Logger.Error(e, "Exception purging MCRecord {MessageId}", messageId);

                return false;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public MCRecordExtension GetMCRecordExtension(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<MCRecordExtension>(ExtensionCollectionName);

                if (collection.Count() == 0)
                {
                    Logger.Information("MCRecordExtension collection {CollectionName} is empty", CollectionName);
                    return null;
                }

                // Returns null when no extension has been saved for this id.
                return collection.FindById(messageId);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in getting MCRecordExtension");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public void SaveMCRecordExtension(MCRecordExtension extension)
        {
            Guard.NotNull(extension, nameof(extension));
            Guard.NotNullOrEmpty(extension.MessageId, nameof(extension.MessageId));

            try
            {
                _rwl.AcquireWriterLock(_timeOut);

                var collection = _db.LiteDatabase.GetCollection<MCRecordExtension>(ExtensionCollectionName);

                // Upsert replaces any stored extension with the same id as a whole, so each field
                // of the object passed in is written.
                collection.Upsert(extension);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception saving MCRecordExtension");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public void SaveTimestamps(string messageId, string cpeTimestamp,
            string executeTimestamp)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));
            Guard.NotNullOrEmpty(cpeTimestamp, nameof(cpeTimestamp));
            Guard.NotNullOrEmpty(executeTimestamp, nameof(executeTimestamp));

            try
            {
                // The writer lock is held across the read and the save below, so no other writer
                // on this instance can change the extension in between. The nested lock calls only
                // raise this thread's writer lock count.
                _rwl.AcquireWriterLock(_timeOut);

                // Timestamps are attached only to a record that exists; otherwise the call logs
                // the problem and returns without throwing.
                if (GetMCRecord(messageId) == null)
                {
                    Logger.Error("Attempting to add timestamps to message {Id} which does not exist", messageId);
                    return;
                }

                // Other fields of an existing extension, such as the experiment name, are kept;
                // only the two timestamps are replaced.
                var extension = GetMCRecordExtension(messageId);

                if (extension == null)
                {
                    extension = new MCRecordExtension
                    {
                        MessageId = messageId,
                        CpeTimestamp = cpeTimestamp,
                        ExecuteImmediatelyTimestamp = executeTimestamp
                    };
                }
                else
                {
                    extension.CpeTimestamp = cpeTimestamp;
                    extension.ExecuteImmediatelyTimestamp = executeTimestamp;
                }

                SaveMCRecordExtension(extension);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception saving MCRecordExtension");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public void SaveExperiment(string messageId, string experiment)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));
            Guard.NotNullOrEmpty(experiment, nameof(experiment));

            try
            {
                // This follows the same lock pattern as SaveTimestamps: one writer lock covers the
                // lookup, the merge and the save.
                _rwl.AcquireWriterLock(_timeOut);

                // A missing record is logged and the method returns; nothing is thrown.
                if (GetMCRecord(messageId) == null)
                {
                    Logger.Error("Attempting to add experiment {Name} to message {Id} which does not exist",
                        experiment, messageId);
                    return;
                }

                var extension = GetMCRecordExtension(messageId);

                if (extension == null)
                {
                    extension = new MCRecordExtension
                    {
                        MessageId = messageId,
                        ExperimentName = experiment
                    };
                }
                else
                {
                    // Only the experiment name changes, and any saved timestamps are kept.
                    extension.ExperimentName = experiment;
                }

                SaveMCRecordExtension(extension);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception saving MCRecordExtension");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Creates one index per listed field for the searches in FindMCRecordList. EnsureIndex
        /// leaves an existing index in place, so running this on every construction adds nothing
        /// twice.
        /// </summary>
        private void EnsureIndex()
        {
            var collection = _db.LiteDatabase.GetCollection<MCRecordData>(CollectionName);

            collection.EnsureIndex(x => x.MessageViewableState);
            collection.EnsureIndex(x => x.MessageEnabledState);
            collection.EnsureIndex(x => x.MessagePurgeableState);
            collection.EnsureIndex(x => x.MessageAlertEnabledState);
            collection.EnsureIndex(x => x.MessageNotifyEnabledState);
            collection.EnsureIndex(x => x.MessageState);
            collection.EnsureIndex(x => x.MessageMode);
            collection.EnsureIndex(x => x.MessageCampaignId);
            collection.EnsureIndex(x => x.MessageRunNumber);
            collection.EnsureIndex(x => x.MessagePSN);
            collection.EnsureIndex(x => x.MessageCampaignMode);
            collection.EnsureIndex(x => x.MessageVersion);
            collection.EnsureIndex(x => x.MessageVariant);
            collection.EnsureIndex(x => x.MessageSource);
            collection.EnsureIndex(x => x.MessageUniqueConstraint);
            collection.EnsureIndex(x => x.MessageInboxOwner);
            collection.EnsureIndex(x => x.MessageInboxType);
            collection.EnsureIndex(x => x.MessageType);
            collection.EnsureIndex(x => x.MessageSeverity);
            collection.EnsureIndex(x => x.MessageCategory);
            collection.EnsureIndex(x => x.MessageApplication);
            collection.EnsureIndex(x => x.MessageExpirationTimeStamp);
            collection.EnsureIndex(x => x.MessageExecutionStatus);
        }
    }
}
