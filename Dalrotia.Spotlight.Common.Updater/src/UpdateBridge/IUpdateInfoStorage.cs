/*
 * Stores update info records with Push and takes one back with Pop, which may come back empty.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Updater.UpdateBridge.Dto;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge;

public interface IUpdateInfoStorage
{
    void Push(UpdateInfoStorageDto updateInfoDto);
    Maybe<UpdateInfoStorageDto> Pop();
}
