/*
 * Keeps resource packages as FileStorage documents in the LiteDB collection "resource", keyed by
 * "resource_{messageId}_{version}". Each package's bytes go to a separate file in DbPath, and the
 * document holds only the file's name. Saving writes the file and then upserts the document.
 * Reading loads the document under the reader lock, releases it, and then asks INcpPackageParser
 * to validate and unpack the file into (fileName, fileData) pairs attached as Payload. Deleting
 * removes the file before the document, and MarkInUseFiles reports referenced file names to
 * NcpStorage's orphan cleanup.
 */
using System;
using System.Linq;
using Serilog;
using LiteDB;
using Dalrotia.Common.Guards;
using System.IO;
using System.Collections.Generic;
using Dalrotia.Oxygen.Common;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public class ResourceStorage : IResourceStorage
    {
        private const string ResourceStoragePrefix = "resource_";
        private const string CollectionName = "resource";

        private readonly IDataBase _db;
        private readonly IOxygenConfiguration _config;
        private readonly INcpPackageParser _packageParser;
        /// <summary>
        /// Shared by every method of this instance; NcpStorage caches one ResourceStorage, so all
        /// callers that use it go through this lock.
        /// </summary>
        private readonly System.Threading.ReaderWriterLock _rwl;
        private readonly int _timeOut;

        private ILogger Logger => _config.Logger;

        public ResourceStorage(IOxygenConfiguration oxygenConfiguration, IDataBase dataBase, INcpPackageParser packageParser)
        {
            _config = oxygenConfiguration;
            _db = dataBase;
            _timeOut = dataBase.TimeOut;
            _packageParser = packageParser;
            _rwl = new System.Threading.ReaderWriterLock();
        }

        public bool Exists(string messageId, int version)
        {
            Guard.NotNullOrEmpty(messageId, nameof(messageId));
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (col.Count() == 0)
                {
                    Logger.Debug("Resource Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                // Example: messageId "abc" with version 3 looks up "resource_abc_3".
                string resourceId = CreateResourceId(messageId, version);
                return col.FindById(resourceId) != null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception reading resource");
                throw;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        public IFileStorage GetResource(string campaignId, string messageId, int version)
        {
            Guard.NotNullOrEmpty(campaignId, nameof(campaignId));
            Guard.NotNullOrEmpty(messageId, nameof(messageId));

            try
            {
                IFileStorage resource = GetResourceFileStorageFromDB(messageId, version);
                if (resource == null)
                {
                    Logger.Debug("Resource for {Campaign} {Message} {Version} not found", campaignId, messageId, version);
                    return resource;
                }
                // Parsing runs after GetResourceFileStorageFromDB has released the reader lock, so
                // the file is read and validated without holding it.
                var parsedPayload = ParseResourceFileStorage(campaignId, resource);
                resource.Payload = parsedPayload;
                return resource;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception reading Resource");
                throw;
            }
        }

        public void SaveResource(IFileStorage fileStorage)
        {
            Guard.NotNull(fileStorage, nameof(fileStorage));
            Guard.NotNullOrEmpty(fileStorage.Name, nameof(fileStorage.Name));
            Guard.NotNullOrEmpty(fileStorage.Data, nameof(fileStorage.Data));

            // Uses Name as the message id; if a document with this name and version already
            // exists, it is kept as it is and no new file is written.
            if (Exists(fileStorage.Name, fileStorage.Version))
            {
                Logger.Verbose("Matching Resource already present, no need to save");
                return;
            }

            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                var resourceId = CreateResourceId(fileStorage.Name, fileStorage.Version);
                fileStorage.FileId = resourceId;
                // A random GUID followed by the local time's ToBinary digits, with no extension,
                // so each save gets a fresh file name.
                fileStorage.LocalFileName = Guid.NewGuid().ToString() + DateTime.Now.ToBinary().ToString();
                // The file is written before the document is saved; if Upsert then fails, the file
                // has no document pointing to it and the next orphan cleanup deletes it.
                File.WriteAllBytes(Path.Combine(_db.DbPath, fileStorage.LocalFileName), fileStorage.Data);
                // The cast requires the argument to be the concrete FileStorage type; any other
                // IFileStorage throws InvalidCastException, which is logged and rethrown.
                col.Upsert((FileStorage)fileStorage);
                Logger.Debug("Resource ID {Id} file {File} saved to database", resourceId, fileStorage.LocalFileName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception saving resource");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public bool DeleteResource(string name, int version)
        {
            try
            {
                _rwl.AcquireWriterLock(_timeOut);
                var resourceId = CreateResourceId(name, version);
                var col = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (col.Count() == 0)
                {
                    Logger.Warning("Resource Collection {CollectionName} is empty", CollectionName);
                    return false;
                }

                FileStorage fileStorage = col.FindById(resourceId);
                if (fileStorage == null)
                {
                    Logger.Warning("Resource '{Name}'.{Version} not found in DB", name, version);
                    return false;
                }

                Logger.Debug("Deleting file {File} id {Id}", fileStorage.LocalFileName, resourceId);

                // The file goes first, so if File.Delete throws, the catch returns false and the
                // document remains, still pointing to the file.
                File.Delete(Path.Combine(_db.DbPath, fileStorage.LocalFileName));
                // Returns LiteDB's result for whether a document with this id was actually
                // removed.
                return col.Delete(resourceId);
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, failures are logged and reported as false instead
                // of being rethrown.
                Logger.Error(ex, "Exception deleting Resource '{Name}'.{Version}", name, version);
                return false;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        public void MarkInUseFiles(Dictionary<string, bool> files)
        {
            try
            {
                // Takes the writer lock, so no resource can be saved or deleted while the file
                // names are being marked.
                _rwl.AcquireWriterLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (col.Count() == 0)
                {
                    Logger.Warning("Collection {CollectionName} is empty", CollectionName);
                    return;
                }

                // Marks the LocalFileName of every resource document as in use in the caller's
                // dictionary.
                NcpStorage.MarkInUseFiles(col.FindAll(), files);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception checking in use files");
                throw;
            }
            finally
            {
                _rwl.ReleaseWriterLock();
            }
        }

        private string CreateResourceId(string messageId, int version)
        {
            return ResourceStoragePrefix + messageId + "_" + version;
        }

        /// <summary>
        /// Has no catch of its own; errors reach GetResource, which logs them and rethrows.
        /// </summary>
        private IFileStorage GetResourceFileStorageFromDB(string messageId, int version)
        {
            try
            {
                _rwl.AcquireReaderLock(_timeOut);
                var col = _db.LiteDatabase.GetCollection<FileStorage>(CollectionName);
                if (col.Count() == 0)
                {
                    Logger.Information("Resource Collection {CollectionName} is empty", CollectionName);
                    return null;
                }

                var resourceId = CreateResourceId(messageId, version);
                FileStorage resource = col.FindById(resourceId);
                if (resource == null)
                {
                    Logger.Information("Resource Collection {CollectionName} could not be found for Resource {MessageId} {Version}", CollectionName, messageId, version);
                    return null;
                }

                return resource;
            }
            finally
            {
                _rwl.ReleaseReaderLock();
            }
        }

        private IReadOnlyList<(string fileName, byte[] fileData)> ParseResourceFileStorage(string campaignId, IFileStorage fileStorage)
        {
            string localFileName = fileStorage.LocalFileName;
            if (string.IsNullOrEmpty(localFileName))
            {
                throw new NcpDbException("Local File name is null and could not retreive the resource");
            }

            var fileInfo = new FileInfo(Path.Combine(_db.DbPath, localFileName));
            // Example: campaign "camp1" with version 3 gives package id "camp1_3".
            string packageId = $"{campaignId}_{fileStorage.Version}";
            // ContentDate as Unix milliseconds in text; a ContentDate one second after the epoch
            // gives "1000".
            string packageFilterName = $"{fileStorage.ContentDate.ToUnixTimeMilliseconds()}";

            // Any result other than Success, and a Success that still leaves the buffer null, both
            // raise NcpDbException, so a returned payload is never null.
            ValidationResult validationResult = _packageParser.ValidateAndParse(fileInfo, packageId, packageFilterName, out var fileStackBuffer);
            if (validationResult != ValidationResult.Success)
            {
                throw new NcpDbException($"PackageParser failed with {validationResult}");
            }

            if (fileStackBuffer == null)
            {
                throw new NcpDbException("Resource Payload is not valid though Validation Result succeeded");
            }
            return fileStackBuffer;
        }
    }
}
