/*
 * Exposes the scanner's excluded paths and processes under the key "ScanExceptions", passing each
 * call to the injected scanner configurator API. Reads return whole lists. Writes are single add
 * or remove commands, picked by the setting name, and each passes value.ToString() to one API
 * call. API errors are logged and become an empty list on reads or false on writes, while Reset
 * and bulk writes throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    [ExportEx("ScanExceptions", typeof(ISettingsProvider))]
    internal class ScanExceptionsSettingsProvider : ISettingsProvider
    {
        private readonly IScannerConfiguratorApi _scannerConfiguratorApi;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanExceptionsSettingsProvider>();

        public ScanExceptionsSettingsProvider(IScannerConfiguratorApi scannerConfiguratorApi)
        {
            _scannerConfiguratorApi = scannerConfiguratorApi;
        }

        /// <summary>
        /// Only "ExcludedPaths" and "ExcludedProcesses" return lists, and on an API error the
        /// result is an empty List&lt;string&gt;. Any other name returns string.Empty cast to T,
        /// which throws InvalidCastException unless T can hold a string.
        /// </summary>
        public T GetSetting<T>(string name)
        {
            if (name == "ExcludedPaths")
            {
                var result = _scannerConfiguratorApi.GetExcludedPaths();
                return (T)(object)result.Match(
                    paths => paths,
                    error =>
                    {
                        error.Log(_logger, "Failed to get the list of excluded paths.");
                        return new List<string>();
                    });
            }

            if (name == "ExcludedProcesses")
            {
                var result = _scannerConfiguratorApi.GetExcludedProcesses();
                return (T)(object)result.Match(
                    processes => processes,
                    error =>
                    {
                        error.Log(_logger, "Failed to get the list of excluded processes.");
                        return new List<string>();
                    });
            }

            return (T)(object)string.Empty;
        }

        /// <summary>
        /// Always returns a new empty list, so this provider lists no settings in bulk.
        /// </summary>
        public IEnumerable<Setting> GetSettingsCollection()
        {
            return new List<Setting>();
        }

        /// <summary>
        /// Folder and file names lead to the same path API calls, so files and folders share one
        /// exclusion list. Unknown names throw NotSupportedException.
        /// </summary>
        public bool SetSetting<T>(string name, T value)
        {
            switch (name)
            {
                case "AddExcludedFolder":
                case "AddExcludedFile":
                    // The value is passed on as value.ToString(), so a string path reaches the API
                    // unchanged.
                    return AddExcludedPath(value.ToString());
                case "RemoveExcludedFolder":
                case "RemoveExcludedFile":
                    return RemoveExcludedPath(value.ToString());
                case "AddExcludedProcess":
                    return AddExcludedProcess(value.ToString());
                case "RemoveExcludedProcess":
                    return RemoveExcludedProcess(value.ToString());
                default:
                    throw new NotSupportedException();
            }
        }

        public bool SetSettingsCollection(IEnumerable<Setting> settings)
        {
            throw new NotSupportedException();
        }

        public T Reset<T>(string name)
        {
            throw new NotSupportedException();
        }

        public string Key => "ScanExceptions";

        public event EventHandler<string[]> SettingsChanged;

        /// <summary>
        /// This helper and the three below it follow one pattern: a single API call whose success
        /// maps to true and whose error is logged and maps to false.
        /// </summary>
        private bool AddExcludedPath(string path)
        {
            var result = _scannerConfiguratorApi.AddExcludedPath(path);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, $"Could not add path to the list of excluded paths.");
                    return false;
                });
        }

        private bool RemoveExcludedPath(string path)
        {
            var result = _scannerConfiguratorApi.RemoveExcludedPath(path);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, $"Could not remove the path from the list of excluded paths.");
                    return false;
                });
        }

        private bool AddExcludedProcess(string process)
        {
            var result = _scannerConfiguratorApi.AddExcludedProcess(process);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, $"Could not add process to the list of excluded processes.");
                    return false;
                });
        }

        private bool RemoveExcludedProcess(string process)
        {
            var result = _scannerConfiguratorApi.RemoveExcludedProcess(process);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, $"Could not remove the process from the list of excluded processes.");
                    return false;
                });
        }
    }
}
