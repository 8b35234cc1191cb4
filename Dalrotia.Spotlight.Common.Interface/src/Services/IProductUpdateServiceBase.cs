/*
 * Starts an update check and a download-and-install, each returning only a status. The check's
 * outcome arrives in UpdateCheckFinished, and WasUpdateSuccessful answers as a bool.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IProductUpdateServiceBase
    {
        event EventHandler<UpdateCheckFinishedArgs> UpdateCheckFinished;
        
        DefaultResponse StartCheckForUpdates();
        DefaultResponse StartDownloadAndInstall();
        
        DefaultResponse<bool> WasUpdateSuccessful();
    }
}
