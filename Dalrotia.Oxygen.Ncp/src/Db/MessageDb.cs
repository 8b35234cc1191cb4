/*
 * Reads and writes Message documents in the LiteDB collection "message". Every access is guarded
 * by a single ReaderWriterLock that belongs to this instance: reads take the reader lock, saves
 * take the writer lock, and each is released in finally. Each call fetches the collection from the
 * shared IDataBase again instead of keeping it. Reads return false or null as soon as the
 * collection is empty, and any exception is logged and rethrown. SaveMessages only loops over
 * SaveMessage, so the writer lock is taken once per message.
 */
using System;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.MtsClient.Model;
using LiteDB;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Db
{

    /// <summary>
    /// Carries an MCRecordData, which is a different type from the Message documents the store
    /// below keeps.
    /// </summary>
    public class MessageSavedEventArgs : EventArgs
    {
        public MCRecordData Message { get; set; }
    }

    public class MessageStore : IMessageStore
    {
        private const string CollectionName = "message";

        private readonly IDataBase _db;
        private readonly ILogger _logger;
        private readonly IOxygenConfiguration _config;
        /// <summary>
        /// Serializes calls made through this instance only; NcpStorage caches one MessageStore, so
        /// callers that go through it share this lock.
        /// </summary>
        private readonly System.Threading.ReaderWriterLock _rwl;
        /// <summary>
        /// Millisecond timeout taken from IDataBase.TimeOut and passed to every acquire;
        /// System.Threading.ReaderWriterLock throws ApplicationException once it elapses.
        /// </summary>
        private readonly int _timeOut;

        public MessageStore(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _logger = _config.Logger;
            _rwl = new System.Threading.ReaderWriterLock();
        }

        public bool Exists(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<Message>(CollectionName);
                // The empty check gives the same answer FindById would give, and it also logs at
                // Information level each time.
                if (col.Count() == 0)
                {
                    _logger.Information("Message collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                return col.FindById(messageId) != null;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception in checking the existence of Message");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public Message GetMessage(string messageId)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<Message>(CollectionName);
                if (col.Count() == 0)
                {
                    _logger.Information("Message collection {CollectionName} is empty", CollectionName);
                    return null;
                }

                // Returns null both when the collection is empty and when no document has this id,
                // so callers cannot tell these cases apart.
                return col.FindById(messageId);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception in getting Message");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public MessageList GetMessages()
        {
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<Message>(CollectionName);
                if (col.Count() == 0)
                {
                    _logger.Information("Message collection {CollectionName} is empty", CollectionName);
                    // An empty collection yields null, not a MessageList with no items, so callers
                    // must check for null before reading Messages.
                    return null;
                }

                var data = col.FindAll().ToList();

                return new MessageList
                {
                    Messages = data
                };
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception in getting Message");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public void SaveMessage(Message metaData)
        {
            Guard.NotNull(metaData, nameof(metaData));

            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<Message>(CollectionName);
                // Upsert inserts a new document or replaces the one with the same id, so saving a
                // message twice leaves one document.
                col.Upsert(metaData);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception in saving Message");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public void SaveMessages(MessageList messageList)
        {
            Guard.NotNull(messageList, nameof(messageList));

            // Messages are saved one by one with no transaction, so if one save throws, the
            // earlier ones stay stored and the exception goes to the caller.
            foreach (Message message in messageList.Messages)
            {
                SaveMessage(message);
            }
        }
    }
}
