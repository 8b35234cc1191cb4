/*
 * Stores evaluator packages. The package bytes go to a randomly named file next to the database,
 * and a record in the "evaluator" collection, keyed by name and version, points to that file.
 * Reads fetch the record under a reader lock, then run the file through the package parser and
 * take the entry named evaluator.js as the evaluator's data. Writes, deletes and the in-use scan
 * take the writer lock, and each lock call waits up to the database's TimeOut. The lock belongs to
 * the instance, so it only orders calls made through the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Serilog;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class EvaluatorStorage : IEvaluatorStorage
    {
        private const string EvaluatorStoragePrefix = "evaluator_";
        private const string CollectionName = "evaluator";
        private readonly IOxygenConfiguration _config;
        private readonly IDataBase _db;
        private readonly INcpPackageParser _packageParser;
        private readonly ReaderWriterLock _rwl;
        private readonly int _timeOut;

        private ILogger Logger => _config.Logger;

        public EvaluatorStorage(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase, INcpPackageParser packageParser)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _packageParser = packageParser;
            _rwl = new ReaderWriterLock();
        }


        public bool Exists(string name, int version)
        {
            Guard.NotNullOrEmpty(name, nameof(name));

            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);

                // An empty collection answers false at once, without building an id.
                if (collection.Count() == 0)
                {
                    Logger.Debug("Evaluator Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                // This is the same key SaveEvaluator stores under; for example, name "core" and
                // version 3 give "evaluator_core_3".
                var evaluatorId = CreateEvaluatorId(name, version);
                var existsInDb = collection.FindById(evaluatorId) != null;
                return existsInDb;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception reading evaluator");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public IFileStorage GetEvaluator(string name, int version)
        {
            Guard.NotNullOrEmpty(name, nameof(name));
            try
            {
                // This call takes and releases the reader lock itself; the parsing below reads the
                // package file without holding the lock.
                var fileStorage = GetEvaluatorFileStorageFromDB(name, version);

                if (fileStorage == null)
                    return fileStorage;

                // Data is BsonIgnore, so a record loaded from the database never carries the
                // bytes; they are rebuilt here from the package file.
                var result = ParseEvaluatorFileStorage(fileStorage);

                // The name match is exact and case-sensitive, and if several entries carry that
                // name, the last one wins.
                foreach (var file in result)
                {
                    if (file.Name.Equals("evaluator.js"))
                        fileStorage.Data = file.Content;
                }

                // Null means no entry was named evaluator.js. Both checks throw, and the catch
                // logs the error and rethrows it.
                if (fileStorage.Data == null)
                    throw new NcpDbException("Evaluator could not be found");
                if (fileStorage.Data.Length == 0)
                    throw new NcpDbException("Evaluator is Empty");

                return fileStorage;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception reading Evaluator");
                throw;
            }
        }

        public void SaveEvaluator(IFileStorage fileStorage)
        {
            Guard.NotNull(fileStorage, nameof(fileStorage));
            Guard.NotNullOrEmpty(fileStorage.Name, "Name");
            Guard.NotNullOrEmpty(fileStorage.Data, "Data");

            // Saving is skipped when a record with the same name and version is already stored, so
            // new Data for an existing version is not written.
            if (Exists(fileStorage.Name, fileStorage.Version))
            {
                Logger.Debug("Matching Evaluator already present, no need to save");
                return;
            }

            try
            {
                _rwl.AcquireWriterLock(_timeOut);

                // Reading LiteDatabase first also sets DbPath, which the file write below depends
                // on.
                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                var evaluatorId = CreateEvaluatorId(fileStorage.Name, fileStorage.Version);
                fileStorage.FileId = evaluatorId;
                // A new GUID followed by the binary form of the local time, so each save writes to
                // a fresh file name.
                fileStorage.LocalFileName = Guid.NewGuid() + DateTime.Now.ToBinary().ToString();

                // The file is written before the record, so a failed write leaves no record
                // pointing at a missing file.
                File.WriteAllBytes(Path.Combine(_db.DbPath, fileStorage.LocalFileName), fileStorage.Data);

                // The cast needs a FileStorage instance; any other IFileStorage type throws
                // InvalidCastException, which is logged and rethrown. Data and Payload are not
                // stored in the record.
                collection.Upsert((FileStorage) fileStorage);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception saving Evaluator");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public bool DeleteEvaluator(string name, int version)
        {
            // Unlike the other methods in this class, failures here are logged and returned as
            // false rather than rethrown.
            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var evaluatorId = CreateEvaluatorId(name, version);
                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);

                if (collection.Count() == 0)
                {
                    Logger.Warning("Evaluator Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                var fileStorage = collection.FindById(evaluatorId);
                // The package file is removed before its record, and both happen under the same
                // writer lock.
                File.Delete(Path.Combine(_db.DbPath, fileStorage.LocalFileName));
                Logger.Debug("Deleted evaluator {Id} : {File}", evaluatorId, fileStorage.LocalFileName);

                var status = collection.Delete(evaluatorId);

                return status;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception deleting Evaluator");
                return false;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Passes every evaluator record, together with the caller's dictionary, to
        /// NcpStorage.MarkInUseFiles. An empty collection returns without making that call.
        /// </summary>
        public void MarkInUseFiles(Dictionary<string, bool> files)
        {
            try
            {
                _rwl.AcquireWriterLock(_timeOut);

                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (collection.Count() == 0)
                {
                    Logger.Warning("Collection {CollectionName} is empty", CollectionName);
                    return;
                }

                var fileStorages = collection.FindAll();

                NcpStorage.MarkInUseFiles(fileStorages, files);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception checking in use files");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        private string CreateEvaluatorId(string name, int version)
        {
            return EvaluatorStoragePrefix + name + "_" + version;
        }

        /// <summary>
        /// Returns null both for an empty collection and for an unknown id. There is no catch here,
        /// so exceptions reach GetEvaluator, which logs them.
        /// </summary>
        private IFileStorage GetEvaluatorFileStorageFromDB(string name, int version)
        {
            try
            {
                _rwl.AcquireReaderLock(_timeOut);

                var collection = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (collection.Count() == 0)
                {
                    Logger.Information("Evaluator Collection {CollectionName} is empty", CollectionName);
                    return null;
                }

                var evaluatorId = CreateEvaluatorId(name, version);
                var fileStorage = collection.FindById(evaluatorId);

                if (fileStorage == null)
                {
                    Logger.Verbose("Evaluator Collection {CollectionName} could not be found for evaluator {Name} {Version}", CollectionName, name, version);
                    return null;
                }

                return fileStorage;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The package id is name_version without the "evaluator_" prefix. The version passed to
        /// the parser is ContentDate in Unix milliseconds, not the Version property.
        /// </summary>
        private IReadOnlyList<(string Name, byte[] Content)> ParseEvaluatorFileStorage(IFileStorage fileStorage)
        {
            var localFileName = fileStorage.LocalFileName;
            if (string.IsNullOrEmpty(localFileName))
                throw new NcpDbException("Local File name is null and could not retreive the evaluator");

            var file = new FileInfo(Path.Combine(_db.DbPath, localFileName));
            var id = $"{fileStorage.Name}_{fileStorage.Version}";
            var version = $"{fileStorage.ContentDate.ToUnixTimeMilliseconds()}";
            var validationResult = _packageParser.ValidateAndParse(file, id, version, out var payload);
            // Any result other than Success throws, with the result in the message; a null payload
            // after Success throws as well.
            if (validationResult != ValidationResult.Success)
                throw new NcpDbException($"PackageParser failed with {validationResult}");

            if (payload == null)
                throw new NcpDbException("Evaluator Payload is not valid though Validation Result succeeded");

            return payload;
        }
    }
}
