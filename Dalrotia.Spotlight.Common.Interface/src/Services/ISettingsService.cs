/*
 * Reads, writes and resets typed settings one at a time or as collections, and SettingsChanged
 * signals changes. In GetSetting<T> and Reset<T>, T appears only in the result, so callers must
 * name it. Nothing in the signatures ties it to the T used with SetSetting<T>.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ISettingsService
    {
        event EventHandler<SettingsChangedArgs> SettingsChanged;

        DefaultResponse SetSetting<T>(SetSettingArgs<T> args);
        GetSettingResponse<T> GetSetting<T>(GetSettingArgs args);
        DefaultResponse SetSettingsCollection(SetSettingsCollectionArgs args);
        GetSettingsCollectionResponse GetSettingsCollection(GetSettingsCollectionArgs args);
        ResetSettingsResponse<T> Reset<T>(ResetSettingArgs args);
    }
}
