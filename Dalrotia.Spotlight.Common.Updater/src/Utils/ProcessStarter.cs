/*
 * Starts executables either through a ProcessStartBuilder returned by WithFile, or in a single
 * call through TryStartProcess, which builds an equivalent ProcessStartInfo inline. Both paths
 * reject missing files, run without the shell in the file's directory, and return None on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    [ExportEx(typeof(IProcessStarter))]
    internal sealed class ProcessStarter : IProcessStarter
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProcessStarter>();

        /// <summary>
        /// Each call returns a new builder, so settings don't carry over between launches.
        /// </summary>
        public IProcessStartBuilder WithFile(FileInfo fileInfo)
        {
            return new ProcessStartBuilder(fileInfo);
        }

        public Maybe<IProcess> TryStartProcess(FileInfo fileInfo, string args, Dictionary<string, string> envVariables = null)
        {
            if (!fileInfo.Exists)
            {
                _logger.Error("Trying to start process from file that doesn't exist: {File}", fileInfo.FullName);
                return Maybe<IProcess>.None;
            }

            var processStartInfo = new ProcessStartInfo(fileInfo.FullName, args)
            {
                UseShellExecute = false,
                WorkingDirectory = fileInfo.DirectoryName ?? string.Empty
            };

            // A null dictionary is treated as empty. Each entry overrides any inherited variable
            // of the same name.
            var variables = envVariables ?? new Dictionary<string, string>();
            foreach (var key in variables.Keys)
            {
                processStartInfo.EnvironmentVariables[key] = variables[key];
                _logger.Verbose("Starting process with environment variable: {Env}={Value}", key, variables[key]);
            }

            try
            {
                _logger.Verbose("Starting process {FileName} with args {Arguments}", fileInfo.FullName, args);
                // Exceptions from Process.Start are logged at Verbose level and returned as None
                // rather than rethrown.
                var process = Process.Start(processStartInfo).AsMaybe();
                return process.Select(proc => (IProcess)new ProcessWrapper(proc));
            }
            catch (Exception ex)
            {
                _logger.Verbose(ex, "Failed to start process");
                return Maybe<IProcess>.None;
            }
        }
    }
}
