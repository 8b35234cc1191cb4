/*
 * Reads the privacy profile rule definitions from PrivacyProfiles.sdf in the application's base
 * directory and returns them as raw lines, without the first two lines of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.PrivacyProfile;
using DryIocAttributes;
using Serilog;


namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    [ExportEx(typeof(IRulesLoader))]
    public class RulesLoader : IRulesLoader
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<RulesLoader>(Component.Unknown);

        private readonly IDefinitionFile _definitionFile;
        private readonly IFileSystemBackend _fileSystemBackend;
        /// <summary>
        /// Holds the list from the last successful load; this same object is what the caller
        /// receives.
        /// </summary>
        private List<string> _rules;

        public RulesLoader(IDefinitionFile definitionFile, IFileSystemBackend fileSystemBackend)
        {
            _definitionFile = definitionFile;
            _fileSystemBackend = fileSystemBackend;
        }

        /// <inheritdoc />
        public List<string> LoadRules()
        {
            // Empties the list handed out by the previous call, since it is the same object,
            // before anything new is loaded.
            _rules?.Clear();

            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrivacyProfiles.sdf");
            // A missing file quietly yields an empty list, while an empty file is logged as an
            // error.
            if (!_fileSystemBackend.FileExists(fileName))
            {
                return new List<string>();
            }
            string cfgText = _definitionFile.ReadText(fileName);
            if (string.IsNullOrEmpty(cfgText))
            {
                Logger.Error("Could not load privacy profile rules from sdf");
                return new List<string>();
            }

            // Normalising CRLF first means splitting on LF leaves no trailing carriage returns.
            // The first two lines are dropped, and a trailing newline leaves an empty last entry
            // that RulesParser skips.
            _rules = cfgText
                .Replace("\r\n", "\n")
                .Split('\n')
                .Skip(2)
                .ToList();

            Logger.Verbose("{RulesCount} privacy profile rules loaded from sdf", _rules.Count);

            return _rules;
        }
    }
}
