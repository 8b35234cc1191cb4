/*
 * Reads a version from a file, a file name, or a loaded process module; only the module overload
 * returns a non-optional value.
 */
using Dalrotia.Functional;
using System;
using System.Diagnostics;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Utils;

public interface IVersionExtractor
{
    Maybe<Version> GetVersion(FileInfo file);
    Maybe<Version> GetVersion(string fileName);
    Version GetVersion(ProcessModule module);
}
