/*
 * Declares only a progress event based on the generic EventHandler with MasterCleanerProgressArgs,
 * with no methods of its own.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using System;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    public interface IMasterCleanerServiceBase
    {
        event EventHandler<MasterCleanerProgressArgs> ProgressChanged;
    }
}
