using System;
using System.Collections.Generic;
using System.Text;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    /// <summary>
    /// A text file kept locked for writing until disposed.
    /// </summary>
    public interface IProtectedTextFile : IDisposable
    {
        void WriteAllLines(IEnumerable<string> lines, Encoding encoding);
    }
}
