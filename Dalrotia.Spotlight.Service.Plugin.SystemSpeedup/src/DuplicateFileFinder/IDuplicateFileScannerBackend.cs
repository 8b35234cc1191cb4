using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.DuplicateFileFinder
{
    public interface IDuplicateFileScannerBackend
    {
        event EventHandler<double> OnProgress;

        void Cancel();

        List<DuplicateFileGroup> GetDuplicates(IEnumerable<string> searchPaths, IEnumerable<KnownFileType> types, IEnumerable<string> exclusions, bool ignoreSmallFiles);
    }
}
