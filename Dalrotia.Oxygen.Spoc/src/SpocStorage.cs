/*
 * Stores the last revision seen for each entity and channel in a LiteDB file named spoc.db under
 * the configured storage path. The database is opened on the first Read, Write or Dump and kept
 * open until Dispose. Read returns 1 when no record exists or when an error occurs. Write updates
 * the existing record for a pair or adds one. Dump returns the stored entries as a JSON list of
 * registrations. Errors are logged and not rethrown.
 */
using Dalrotia.Oxygen.Common;
using DryIocAttributes;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Oxygen.Spoc
{
    //////////////////////////////////////////////////////////////////////////////
    // Spoc Storage
    //////////////////////////////////////////////////////////////////////////////
    public interface ISpocStorage : IDisposable
    {
        int Read(Registration r);
        void Write(Registration r);

        string Dump();
    }

    [ExportEx(typeof(ISpocStorage), IfAlreadyExported.Keep)]
    public class SpocStorage : ISpocStorage
    {
        /// <summary>
        /// Revision reported for pairs with no record, which Connect sends as the starting
        /// revision.
        /// </summary>
        private const int _defaultRevision = 1;
        private LiteDB.ILiteDatabase _db;
        private readonly string _collectionName = "revisions";
        /// <summary>
        /// Guards only the lazy opening in Create; the queries run outside it.
        /// </summary>
        private readonly object _lock = new object();
        private IOxygenConfiguration _config;
        private Serilog.ILogger _logger;
        private bool _disposed;

        public SpocStorage(IOxygenConfiguration spocConfiguration)
        {
            _config = spocConfiguration;
            _logger = _config.Logger;
        }

        /// <summary>
        /// _db becomes null, so a later call would reopen the file through Create.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _db?.Dispose();
                _db = null;
                _disposed = true;
            }
        }

        public int Read(Registration reg)
        {
            try
            {
                Create();
                var coll = _db.GetCollection<SpocStorage.Record>(_collectionName);

                // Matches on both fields, so the same entity on two channels keeps separate
                // revisions.
                var rec = coll.FindOne(x => x.Entity == reg.Entity && x.Channel == reg.Channel);

                if (rec != null)
                    return rec.Revision;

                // Example: nothing stored for entity "e" on channel 2 gives 1.
                return _defaultRevision;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception reading {@Registration}", reg);
            }

            // Also 1 when opening or querying throws, so callers cannot tell a failure from an
            // unknown pair.
            return _defaultRevision;
        }

        public void Write(Registration reg)
        {
            try
            {
                Create();
                var coll = _db.GetCollection<SpocStorage.Record>(_collectionName);
                var item = coll.FindOne(x => x.Entity == reg.Entity && x.Channel == reg.Channel);
                // Copies the revision from reg; the payload is not stored.
                var record = new SpocStorage.Record(reg);

                // Reusing the existing id makes Upsert replace that document rather than insert a
                // second one for the pair.
                if (item != null) // update
                    record.Id = item.Id;

                coll.Upsert(record);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception writing {@Registration}", reg);
            }
        }

        public string Dump()
        {
            try
            {
                Create();
                var coll = _db.GetCollection<SpocStorage.Record>(_collectionName);
                var items = coll.FindAll();
                var reglist = new List<Registration>();

                foreach (var record in items)
                {
                    reglist.Add(record.GetRegistration());
                }
                
                return JsonConvert.SerializeObject(reglist);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception dumping all records from {CollectionName}", _collectionName);
            }

            // null is returned only on failure; an empty collection gives "[]".
            return null;
        }


        private void Create()
        {
            lock (_lock)
            {
                // Opens the database once; later calls return here.
                if (null != _db)
                    return;

                // create the database
                string path = Path.Combine(_config.StoragePath, "spoc.db");
                _db = new LiteDB.LiteDatabase(new LiteDB.ConnectionString { Filename = path });

                // ensure there are indexes on Entity and Channel properties
                var col = _db.GetCollection<SpocStorage.Record>(_collectionName);
                // These indexes back the Entity and Channel lookups in Read and Write.
                col.EnsureIndex(x => x.Entity);
                col.EnsureIndex(x => x.Channel);
            }
        }

        /// <summary>
        /// Persisted document for one pair; Id is what lets Write replace an existing document.
        /// </summary>
        internal class Record
        {
            [LiteDB.BsonId]
            public LiteDB.ObjectId Id { get; set; }
            public string Entity { get; set; }
            public int Channel { get; set; }
            public int Revision { get; set; }

            public Record()
            {
            }

            public Record(Registration r)
            {
                Entity = r.Entity;
                Channel = r.Channel;
                Revision = r.Revision;
            }

            /// <summary>
            /// Payload is left null, since records do not keep it.
            /// </summary>
            public Registration GetRegistration()
            {
                return new Registration
                {
                    Channel = Channel,
                    Entity = Entity,
                    Revision = Revision
                };
            }
        }
    }
}
