/*
 * Disposable installer configuration that exposes its file Path.
 */
using System;
using System.IO;
using System.ServiceProcess;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    internal interface IInstallerConfiguration : IDisposable
    {
        string Path { get; }
    }
}
