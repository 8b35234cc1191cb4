using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.VirtualFileSystem.Interfaces;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces
{
    /// <summary>
    /// One line of the junk definitions: which folders and items it matches.
    /// </summary>
    public interface IRule
    {
        bool Recursive { get; }

        string Category { get; }

        bool Checked { get; }

        Validities CheckValidity(List<string> folder);

        List<IFileSystemItem> MatchItems(ref List<IFileSystemItem> items);
    }
}
