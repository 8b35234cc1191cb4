/*
 * Locks a file and returns a disposable handle for that lock.
 */
using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Installers;

internal interface IFileLocker
{
    IDisposable Lock(FileInfo fileInfo);
}
