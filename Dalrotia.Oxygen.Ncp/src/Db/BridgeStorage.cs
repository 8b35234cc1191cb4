/*
 * Keeps one platform bridge script as a record in the LiteDB "bridge" collection, with its bytes
 * held in a separate file under the database path. SaveBridge works under a writer lock. It
 * returns early when a stored bridge of equal or higher version exists; otherwise it deletes every
 * prefixed record and its file, then writes the new file and upserts the record. GetBridge reads
 * the record under a reader lock, has the package parser validate and unpack its file, and returns
 * the record with Data set to the "platformbridge.js" entry. MarkInUseFiles passes every record to
 * NcpStorage.MarkInUseFiles under the writer lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Guards;
using LiteDB;
using Serilog;


namespace  Dalrotia.Oxygen.Ncp.Db
{
    /// <inheritdoc cref="IBridgeStorage"/>
    public class BridgeStorage : IBridgeStorage
    {
        /// <summary>
        /// A stored bridge's FileId is this prefix followed by its version, so version 3 gives
        /// "platformbridge_3". Lookups select bridges by the prefix alone.
        /// </summary>
        private const string BridgeStoragePrefix = "platformbridge_";
        private const string CollectionName = "bridge";
        private readonly IDataBase _db;
        private readonly Common.IOxygenConfiguration _config;
        private readonly INcpPackageParser _packageParser;
        /// <summary>
        /// Guards the collection and the bridge files. It belongs to this instance, so it only
        /// orders calls made through the same BridgeStorage.
        /// </summary>
        private readonly ReaderWriterLock _rwl;
        /// <summary>
        /// Taken from the database and used as the lock timeout, in milliseconds, for every reader
        /// and writer lock acquired here.
        /// </summary>
        private readonly int _timeOut;
        private readonly ILogger _logger;

        /// <inheritdoc cref="IBridgeStorage"/>
        public BridgeStorage(Common.IOxygenConfiguration oxygenConfiguration, IDataBase dataBase, INcpPackageParser packageParser)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _packageParser = packageParser;
            _logger = _config.Logger;
            _rwl = new ReaderWriterLock();
        }

        /// <inheritdoc cref="IBridgeStorage.IsCompatibleBridgePresent"/>
        public bool IsCompatibleBridgePresent(int version)
        {
            try
            {
                var bridgeCollection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);

                // An empty collection counts as having no compatible bridge, so SaveBridge goes on
                // to store the new one.
                if (bridgeCollection.Count() == 0)
                {
                    _logger.Information("Bridge Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                var bridges = bridgeCollection.Find(x => x.FileId.StartsWith(BridgeStoragePrefix)).ToArray();
                // Several prefixed records count as incompatible, which makes SaveBridge delete
                // all of them and store one fresh record.
                if (bridges.Count()>1)
                {
                    _logger.Error("Bridge count is more than 1");
                    return false;
                }

                // A stored version 4 with a request for 3 gives true and skips the save. A stored
                // 2 with a request for 3 gives false.
                return bridges.First().Version >= version;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception reading bridge");
                throw;
            }
        }

        /// <inheritdoc cref="IBridgeStorage.GetBridge"/>
        public IFileStorage GetBridge()
        {
            try
            {
                var bridgeStorage = GetBridgeFileStorageFromDB();
                if (bridgeStorage == null)
                {
                    return null;
                }

                // The parser returns (name, bytes) pairs unpacked from the stored file.
                var bridges = ParseBridgeFileStorage(bridgeStorage);

                foreach( var bridge in bridges)
                {
                    // The match is exact and ordinal. If several entries share the name, the last
                    // one wins. With no match, Data keeps the value the record was read with.
                    if(bridge.Item1.Equals("platformbridge.js"))
                        bridgeStorage.Data = bridge.Item2;
                }

                // A missing script and an empty one are reported as separate errors.
                if (bridgeStorage.Data == null)
                    throw new NcpDbException("Platform Bridge could not be found");

                if (bridgeStorage.Data.Length == 0)
                    throw new NcpDbException("Platform Bridge is Empty");

                return bridgeStorage;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception reading bridge");
                throw;
            }
        }

        /// <inheritdoc cref="IBridgeStorage.SaveBridge"/>
        public void SaveBridge(IFileStorage fileStorage)
        {
            Guard.NotNull(fileStorage, nameof(fileStorage));
            Guard.NotNullOrEmpty(fileStorage.Data, "Data");

            try
            {
                // Held across the version check, the deletes and the write, so other calls on this
                // instance cannot see the collection between removal and insert.
                _rwl.AcquireWriterLock(_timeOut);

                if(IsCompatibleBridgePresent(fileStorage.Version))
                {
                    _logger.Information("Bridge does not need to be saved");
                    return;
                }

                var bridgeCollection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);

                // Every prefixed record is removed, not only the one the version check looked at.
                var oldbridges = bridgeCollection.Find(x => x.FileId.StartsWith(BridgeStoragePrefix)).ToArray();
                foreach (var oldbridge in oldbridges)
                {
                    DeleteBridge(oldbridge.LocalFileName, oldbridge.FileId);
                }
                    
                // Version 5 gives "platformbridge_5", the same id that ParseBridgeFileStorage
                // rebuilds for the parser.
                fileStorage.FileId = $"{BridgeStoragePrefix}{fileStorage.Version}";
                // A new GUID plus the local time's binary form gives a new file name on each save,
                // so an old file is never overwritten.
                fileStorage.LocalFileName = $"{Guid.NewGuid()}{DateTime.Now.ToBinary()}";

                // The file is written before the upsert, so the record never points at a file that
                // has not been written yet.
                File.WriteAllBytes(Path.Combine(_db.DbPath, fileStorage.LocalFileName), fileStorage.Data);
                // The cast needs the concrete FileStorage type; any other IFileStorage
                // implementation throws InvalidCastException here.
                bridgeCollection.Upsert((FileStorage) fileStorage);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Exception saving bridge");
                throw;
            }
            finally
            {
                // Also runs on the early return when no save is needed.
                _rwl.ReleaseWriterLock();
            }
        }

        /// <inheritdoc cref="IBridgeStorage.MarkInUseFiles"/>
        public void MarkInUseFiles(Dictionary<string, bool> files)
        {
            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                // An empty collection only logs a warning, and NcpStorage.MarkInUseFiles is not
                // called.
                if (collection.Count() == 0)
                {
                    _logger.Warning("Collection {CollectionName} is empty", CollectionName);
                    return;
                }
                NcpStorage.MarkInUseFiles(collection.FindAll(), files);
    }
            catch (Exception e)
            {
                _logger.Error(e, "Exception checking in use files");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        private IFileStorage GetBridgeFileStorageFromDB()
        {
            try
            {
                // The reader lock covers only the database lookup. GetBridge reads and parses the
                // file after the lock is released.
                _rwl.AcquireReaderLock(_timeOut);
                var bridgeCollection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                // Unlike IsCompatibleBridgePresent, an empty collection here is an error, not a
                // false result.
                if (bridgeCollection.Count() == 0)
                {
                    throw new NcpDbException("No Bridge Found in the DB");
                }

                var bridges = bridgeCollection.Find(x => x.FileId.StartsWith(BridgeStoragePrefix)).ToArray();
                if (bridges.Count() > 1)
                {
                    throw new NcpDbException("More than one bridge found");
                }

                var bridge = bridges.First();
                if (bridge == null)
                {
                    _logger.Information("Bridge Collection {CollectionName} could not be found", CollectionName);
                    return null;
                }

                return bridge;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        private IReadOnlyList<(string, byte[])> ParseBridgeFileStorage(IFileStorage fileStorage)
        {
            var fileName = fileStorage.LocalFileName;
            if (string.IsNullOrEmpty(fileName))
            {
                throw new NcpDbException("Local File name is null and could not retreive the bridge");
            }

            // Resolved under the database path, where SaveBridge writes the file.
            var fileInfo = new FileInfo(Path.Combine(_db.DbPath, fileName));

            var id = $"{BridgeStoragePrefix}{fileStorage.Version}";
            // ContentDate in Unix milliseconds as a decimal string, so 1970-01-01T00:00:01Z gives
            // "1000". It goes to the parser together with the rebuilt id.
            var epoch = string.Format("{0}", fileStorage.ContentDate.ToUnixTimeMilliseconds());

            var validationResult = _packageParser.ValidateAndParse(fileInfo, id, epoch, out IReadOnlyList<(string, byte[])> payload);
            // Any result other than Success throws, and the message names the result.
            if (validationResult != ValidationResult.Success)
            {
                throw new NcpDbException($"PackageParser failed with {validationResult}");
            }

            // Guards against a parser that reports Success but leaves the payload unset.
            if (payload == null)
            {
                throw new NcpDbException("Bridge Payload is not valid though Validation Result succeeded");
            }

            return payload;
        }

        /// This method does not thread lock, as this is not consumer facing method
        private void DeleteBridge(string localFileName, string id)
        {
            // Removes the record by its id first, then the file named by the record.
            var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
            collection?.Delete(id);

            File.Delete(Path.Combine(_db.DbPath, localFileName));
        }
    }
}
