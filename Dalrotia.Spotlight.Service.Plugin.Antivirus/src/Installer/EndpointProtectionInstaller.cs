/*
 * Downloads the endpoint protection installer for the current OS platform, runs it and converts
 * its exit code into an InstallationResult. InstallAsync chooses between two download paths from
 * the OS version and a code-signing support check, then passes the URL, the command-line arguments
 * built from a fresh installer configuration, the exit-code parser and a new temporary directory
 * to the downloading installer. Once that call completes, the temporary directory is deleted, or
 * queued for deletion at the next reboot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Configuration;
using Dalrotia.Spotlight.Service.Core.Installer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
  [ExportEx(typeof(IEndpointProtectionInstaller), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  internal class EndpointProtectionInstaller : IEndpointProtectionInstaller
  {
    private readonly IDownloadingInstaller _installer;
    private readonly IEnvironment _environment;
    private readonly IInstallerConfigurationFactory _configFactory;
    private readonly IInstallerCommandLineArguments _commandLineArguments;
    private readonly IAzureCodeSigning _azureCodeSigning;
    private readonly IFileSystemBackend _fileSystemBackend;
    private readonly IDomainProvider _domainProvider;

    public EndpointProtectionInstaller(IDownloadingInstaller installer,
      IEnvironment environment, IInstallerConfigurationFactory configFactory,
      IInstallerCommandLineArguments commandLineArguments, IAzureCodeSigning azureCodeSigning, 
      IFileSystemBackend fileSystemBackend, IDomainProvider domainProvider)
    {
      _installer = installer;
      _environment = environment;
      _configFactory = configFactory;
      _commandLineArguments = commandLineArguments;
      _azureCodeSigning = azureCodeSigning;
      _fileSystemBackend = fileSystemBackend;
      _domainProvider = domainProvider;
    }

    /// <summary>
    /// The platform enum name is lowercased to form the URL suffix, so a value named X64 gives
    /// "x64".
    /// </summary>
    private string OsArchitecture => _environment.OsPlatform.ToString().ToLowerInvariant();

    public async Task<InstallationResult> InstallAsync(ProgressHandler progressHandler, CancellationToken ct, InstallationReason reason)
    {
      // The same 3-second span is passed to IsSupported on every call.
      var azureSignNotificationTime = TimeSpan.FromSeconds(3);
      var azureSignRequiredVersion = new Version("10.0.0");
      var currentOsVersion = _environment.OsVersion.Version;
      // Because of the short-circuit, IsSupported is only called on OS version 10.0.0 or later; on
      // 6.3, for example, isAcsSupported is false without any check.
      var isAcsSupported = currentOsVersion >= azureSignRequiredVersion && _azureCodeSigning.IsSupported(azureSignNotificationTime);
      
      // This folder name and the isAcsSupported flag passed below both come from the same check,
      // so they cannot disagree.
      var acsPath = isAcsSupported ? "installer" : "noacs";
      var downloadUrl = $"https://{_domainProvider.DownloadDomain}/download/endpoint-protection-sdk/{acsPath}/endpoint-protection-installer-{OsArchitecture}.exe";
      // The configuration is disposed only when the method returns, so config.Path stays usable
      // for as long as the installer runs.
      using var config = _configFactory.Create();
      var temporaryDestination = _fileSystemBackend.CreateTemporaryDirectory();
      var result = await _installer.DownloadAndInstallAsync(
        new InstallationInfo(
          "protectionsdk",
          new Uri(downloadUrl),
          _commandLineArguments.For(config.Path),
          ParseInstallerExitCode,
          progressHandler,
          ct,
          reason,
          isAcsSupported,
          false,
          temporaryDestination));

      // If the delete reports failure, the directory is handed to the reboot-time cleanup rather
      // than being left behind.
      if (!_fileSystemBackend.DeleteDirectory(temporaryDestination))
      {
        _fileSystemBackend.ScheduleDeleteAfterReboot(temporaryDestination);
      }

      return result;
    }

    /// <summary>
    /// Exit codes that are not listed here, including negative values, map to GenericError.
    /// </summary>
    private static InstallationResult ParseInstallerExitCode(int exitCode)
    {
      switch (exitCode)
      {
        case 0:
          return InstallationResult.Success;
        case 1638:
          return InstallationResult.AlreadyInstalled;
        case 3010:
          return InstallationResult.RestartNeeded;
        // Both 3017 and 8 are treated as a cancelled install.
        case 3017:
        case 8:
          return InstallationResult.InstallCancelled;
        default:
          return InstallationResult.GenericError;
      }
    }
  }
}
