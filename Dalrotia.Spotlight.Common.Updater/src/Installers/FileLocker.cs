/*
 * Provides the IFileLocker that the installers use: it returns the handle from
 * FileLockHandle.SetReadAccess for the file's full path, and the caller disposes it.
 */
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using DryIocAttributes;
using System;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Installers
{
    [ExportEx(typeof(IFileLocker))]
    sealed class FileLocker : IFileLocker
    {
        public IDisposable Lock(FileInfo fileInfo)
        {
            return FileLockHandle.SetReadAccess(fileInfo.FullName);
        }
    }
}
