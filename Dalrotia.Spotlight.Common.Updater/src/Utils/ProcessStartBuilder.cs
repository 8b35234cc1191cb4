/*
 * Builds a process launch step by step. The constructor fixes the executable path and working
 * directory. Each With method changes one shared ProcessStartInfo and returns the same builder, so
 * calls can be chained. TryStart checks that the file exists, starts the process and wraps it in
 * ProcessWrapper; a missing file, a null result or any exception gives None. Settings applied
 * after TryStart affect only later starts from the same builder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Updater.Utils
{
    internal class ProcessStartBuilder : IProcessStartBuilder
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProcessStartBuilder>();
        private readonly FileInfo _file;
        private readonly ProcessStartInfo _processStartInfo;

        public ProcessStartBuilder(FileInfo file)
        {
            _file = file;
            // UseShellExecute is off, which is what lets environment variables and output
            // redirection take effect. The process runs in the file's own directory, or in the
            // caller's current directory when DirectoryName is null.
            _processStartInfo = new ProcessStartInfo(file.FullName)
            {
                UseShellExecute = false,
                WorkingDirectory = file.DirectoryName ?? string.Empty
            };
        }

        public IProcessStartBuilder WithArguments(string args)
        {
            _processStartInfo.Arguments = args;
            return this;
        }

        public IProcessStartBuilder WithRedirectedOutput()
        {
            _processStartInfo.RedirectStandardError = true;
            _processStartInfo.RedirectStandardOutput = true;
            return this;
        }

        public IProcessStartBuilder WithEnvironmentVariables(IDictionary<string, string> envVariables)
        {
            // A null dictionary is ignored. Existing keys are overwritten, not duplicated.
            if (envVariables == null)
            {
                return this;
            }

            foreach (var pair in envVariables)
            {
                _processStartInfo.EnvironmentVariables[pair.Key] = pair.Value;
                _logger.Verbose("Applied environment variable to ProcessStartInfo: {Env}={Value}", pair.Key, pair.Value);
            }

            return this;
        }

        public IProcessStartBuilder WithCreateNoWindow()
        {
            _processStartInfo.UseShellExecute = false;
            _processStartInfo.CreateNoWindow = true;
            return this;
        }

        public Maybe<IProcess> TryStart()
        {
            if (!_file.Exists)
            {
                _logger.Error("Failed to start process: file doesn't exist: {File}", _file.FullName);
                return Maybe<IProcess>.None;
            }

            try
            {
                _logger.Verbose("Starting process {FileName} with args {Arguments}", _processStartInfo.FileName, _processStartInfo.Arguments);
                // A null return from Process.Start becomes None through AsMaybe.
                var process = Process.Start(_processStartInfo).AsMaybe();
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
