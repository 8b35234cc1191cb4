using System;
using System.IO;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Devices
{
    /// <summary>
    /// The Universal C Runtime counts as installed when its base library is in the system folder.
    /// </summary>
    [ExportEx(typeof(IUniversalCRuntimeDetector))]
    public class UniversalCRuntimeDetector : IUniversalCRuntimeDetector
    {
        public bool IsRuntimeInstalled() => File.Exists(Path.Combine(Environment.SystemDirectory, "ucrtbase.dll"));
    }
}
