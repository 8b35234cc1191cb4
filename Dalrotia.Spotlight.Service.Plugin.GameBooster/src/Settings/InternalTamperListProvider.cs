/*
 * Loads the internal tamper blacklist from GBInternalTamperBlacklist.sdf in the application base
 * directory and turns each line into a concrete, lower-case path. When the definition file reader
 * returns null text, the error is logged and no value is returned. Otherwise the result is a set
 * holding each resolved non-blank line once, possibly empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Utils;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.GameBooster.Settings
{
    [ExportEx(typeof(IInternalTamperListProvider))]
    internal sealed class InternalTamperListProvider : IInternalTamperListProvider
    {
        private readonly IDefinitionFile _definitionFile;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger = LoggerFactory.GetLogger<InternalTamperListProvider>(Component.GameBooster);

        public InternalTamperListProvider(IDefinitionFile definitionFile, IEnvironment environment)
        {
            _definitionFile = definitionFile;
            _environment = environment;
        }
        
        public Maybe<ISet<string>> Get()
        {
            var paths = ReadPaths();
            if (paths == null)
            {
                _logger.Error("Error reading tamper blacklist file");
                return Maybe.None;
            }

            Maybe<ISet<string>> resolvedPaths = new HashSet<string>(ResolvePaths(paths));

            return resolvedPaths;
        }

        private string[] ReadPaths()
        {
            _logger.Verbose("Reading Internal Tamper Blacklist From File");
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GBInternalTamperBlacklist.sdf");
            var contents = _definitionFile.ReadText(filePath);

            // Splitting with StringSplitOptions.None keeps blank lines, such as the one after a
            // trailing newline, and ResolvePaths drops them.
            return contents?.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        private IEnumerable<string> ResolvePaths(string[] paths)
        {
            var pathsResolved = new List<string>(paths.Length);
            const Environment.SpecialFolder msSpecialFolderProgramFilesX86 = Environment.SpecialFolder.ProgramFilesX86;
            const Environment.SpecialFolder msSpecialFolderProgramFiles = Environment.SpecialFolder.ProgramFiles;
            // The placeholders expand to the company folder under Program Files (x86) and under
            // Program Files, as reported by the injected environment.
            var programFilesX86 = Path.Combine(_environment.GetFolderPath(msSpecialFolderProgramFilesX86), ProductDefinitions.CompanyName);
            var programFiles = Path.Combine(_environment.GetFolderPath(msSpecialFolderProgramFiles), ProductDefinitions.CompanyName);

            //now we go over those paths, replace the known placeholders and convert them to lower case
            foreach (var path in paths)
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    _logger.Warning("ReadInternalTamperBlacklistFromFile ignoring null or empty path");
                    continue;
                }
                var completePath = path.Replace("#COMPANY_PROGRAM_FILES_X86#", programFilesX86);
                completePath = completePath.Replace("#COMPANY_PROGRAM_FILES#", programFiles);
                // Lower-casing follows substitution, so the folder part is lower-cased too, and
                // the HashSet in Get merges lines that differed only in case. Example:
                // "#COMPANY_PROGRAM_FILES#\App\Run.exe" becomes the Program Files company folder
                // joined with "\app\run.exe", all in lower case.
                pathsResolved.Add(completePath.ToLower());
            }
            return pathsResolved;
        }
    }
}
