/*
 * Keeps the last update-check result as JSON in one file under the application path. Push
 * overwrites the file but skips empty lists. Pop reads the file and deletes it on every path, so
 * each stored result can be read at most once. Failures in either method are logged; Pop then
 * reports None.
 */
using System;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [ExportEx(typeof(IUpdateInfoStorage))]
    internal sealed class UpdateInfoStorage : IUpdateInfoStorage
    {
        private readonly IFileSystemBackend _fileSystem;

        private readonly IJsonConverter _jsonConverter;

        private readonly string _filePath = Path.Combine(ProductDefinitions.AppPath, "LastUpdateCheckResult.json");

        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateInfoStorage>();

        public UpdateInfoStorage(IFileSystemBackend fileSystem, IJsonConverter jsonConverter)
        {
            _fileSystem = fileSystem;
            _jsonConverter = jsonConverter;
        }
        
        public void Push(UpdateInfoStorageDto updateInfoDto)
        {
            // An empty list neither writes nor overwrites the existing file.
            if (updateInfoDto.UpdateInfo.Count <= 0)
            {
                return;
            }

            try
            {
                var serialized = _jsonConverter.SerializeObject(updateInfoDto);
                // The previous content is replaced, not appended to.
                _fileSystem.WriteAllText(_filePath, serialized);
                _logger.Verbose("Stored update info ({Count} {@Info}", updateInfoDto.UpdateInfo.Count, updateInfoDto);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Couldn't store update info");
            }
        }

        public Maybe<UpdateInfoStorageDto> Pop()
        {
            try
            {
                if (!_fileSystem.FileExists(_filePath))
                {
                    return Maybe.None;
                }

                var serializedDto = _fileSystem.ReadAllText(_filePath);
                if (string.IsNullOrWhiteSpace(serializedDto))
                {
                    return Maybe.None;
                }

                var dto = _jsonConverter.Deserialize<UpdateInfoStorageDto>(serializedDto);
                // A deserialized object with a null list throws here and is reported as None
                // through the catch below.
                if (dto.UpdateInfo.Count <= 0)
                {
                    return Maybe.None;
                }

                _logger.Verbose("Got update info from storage ({Count}) {@Info}", dto.UpdateInfo.Count, dto.UpdateInfo);
                return dto;
            }
            catch (Exception ex)
            {
                _logger.Warning(ex, "Couldn't get update info from storage");
                return Maybe.None;
            }
            finally
            {
                // Runs on every path, including when the content is blank, empty or fails to
                // parse.
                _fileSystem.DeleteFile(_filePath);
            }
        }
    }
}
