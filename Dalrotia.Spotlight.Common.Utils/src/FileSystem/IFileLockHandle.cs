using System;

namespace Dalrotia.Spotlight.Common.Utils.FileSystem
{
    /// <summary>
    /// A file held against changes; disposing it lets go.
    /// </summary>
    public interface IFileLockHandle : IDisposable
    {
    }
}
