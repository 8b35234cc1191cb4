/*
 * Turns semicolon-separated cleanup rule lines into IRule objects. Create checks the column count
 * and the enabled and default flags. It then either hands extension rules to a callback or expands
 * the folder column (environment tokens, drive and user tokens, shell folders, then wildcard
 * segments resolved against the file system) and keeps only locations that exist. Folder expansion
 * waits on an event that is set only by the SessionReady handler InitSession subscribes, so
 * InitSession must be called before Create handles any folder rule. Ids come from one counter
 * shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;
using Serilog;
using ServiceStack;
using ServiceStack.Text;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer.Backend
{
	[ExportEx(typeof(IRuleFactory))]
	public sealed class RuleFactory : IRuleFactory, IDisposable
	{
		private const char _ruleColumnDelimiter = ';';
		private const string _checked = "Y";
		private const string Recursive = "recursive";
		private const string IsFolder = "isfolder";
		private const string IsEmpty = "isempty";
		private const string Shortcut = "shortcut";
		private const string TargetMissing = "targetmissing";
		/// <summary>
		/// These mark a variable-depth segment such as "&lt;*:3&gt;", which
		/// ReplaceWildcardsInLocation expands into zero to three directory levels.
		/// </summary>
		private const string varStarStr = "<*:";
		private const string varEndStr = ">";
		private const string wildcard = "*";

		private readonly IFileSystemBackend _fileSystemBackend;
		private readonly IUserModeHelperBackend _userModeHelperBackend;
		private readonly IImpersonate _impersonate;
		/// <summary>
		/// ExpandRuleLocation waits on this before every expansion; it stays unset until the helper
		/// raises SessionReady.
		/// </summary>
		private readonly ManualResetEvent _umhReady = new ManualResetEvent(false);
		/// <summary>
		/// These recognize shell-folder tokens shaped like "&lt;id|...&gt;rest" and
		/// "&lt;id{...}&gt;rest" for ExpandShellDir.
		/// </summary>
		private readonly Regex _specialFolderPipePattern = RegexHelper.WildcardToRegex("<*|*>*");
		private readonly Regex _specialFolderBracePattern = RegexHelper.WildcardToRegex("<*{*}>*");
		private readonly ILogger _logger = LoggerFactory.GetLogger<RuleFactory>(Component.SystemSpeedupPlugin);
		/// <summary>
		/// Starting at -1 makes the first Interlocked.Increment yield 0.
		/// </summary>
		private int _id = -1;
		private int _sessionId;

		public RuleFactory(IFileSystemBackend fileSystemBackend, IUserModeHelperBackend userModeHelperBackend,
			IImpersonate impersonate)
		{
			_fileSystemBackend = fileSystemBackend;
			_userModeHelperBackend = userModeHelperBackend;
			_impersonate = impersonate;
		}

		public void InitSession(int sessionId)
		{
			// The handler is subscribed before SessionId is assigned, so a SessionReady raised
			// during the assignment is still observed. Each call adds another handler.
			_userModeHelperBackend.SessionReady += id => _umhReady.Set();
			_userModeHelperBackend.SessionId = sessionId;
			_sessionId = sessionId;
		}

		public IRule Create(string line, Action<string, IRule> onGlobalExtensionRule, int lineNumber)
		{
			// The id is taken before any validation, so rejected lines still consume ids. For
			// example, if the second of three calls is rejected, the valid rules get ids 0 and 2.
			int id = Interlocked.Increment(ref _id);

			string[] rule = line.Split(_ruleColumnDelimiter);
			// RuleColumn has 13 members, so a line needs at least 13 fields split on every ';';
			// extra fields are ignored.
			if (rule.Length < Enum.GetNames(typeof(RuleColumn)).Length)
			{
				return null;
			}

			if (!string.Equals(rule[(int) RuleColumn.Enabled], _checked, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			// Rules not selected by default are dropped, except in the category USER_DOWNLOADS
			// (exact case). Checked below is therefore false only for such rules or for Default
			// values other than Y and N.
			if (rule[(int) RuleColumn.Default].Equals("N", StringComparison.OrdinalIgnoreCase) &&
			    rule[(int) RuleColumn.Category] != "USER_DOWNLOADS")
			{
				return null;
			}

			var fileNames = SplitRuleCell(rule[(int) RuleColumn.FileNames].ToLowerInvariant());
			var fileNamesExcluded = SplitRuleCell(rule[(int) RuleColumn.ExcludeFileNames].ToLowerInvariant());

			// Extension rules are never returned. The callback receives the rule keyed by the raw,
			// not lowercased, FileNames cell, and any exception while building or registering it
			// is logged at debug level and swallowed.
			if (string.Compare(rule[(int) RuleColumn.Type], "Extension", true, CultureInfo.InvariantCulture) == 0)
			{
				try
				{
					onGlobalExtensionRule.Invoke(rule[(int) RuleColumn.FileNames], new Rule(_impersonate)
					{
						Line = line,
						Id = id,
						NamePatterns = fileNames.Select(RegexHelper.WildcardToRegex).ToList(),
						NameExclusionPatterns = fileNamesExcluded.Select(RegexHelper.WildcardToRegex).ToList(),
						Attributes =
							ParseAttribute(SplitRuleCell(rule[(int) RuleColumn.ExcludeAttributes].ToLowerInvariant())),
						ModifiedDate = ParseTime(rule[(int) RuleColumn.ExcludeModified].ToLowerInvariant()),
						Checked = string.Equals(rule[(int) RuleColumn.Default], _checked, StringComparison.OrdinalIgnoreCase),
						Category = rule[(int) RuleColumn.Category],
						Warning = rule[(int) RuleColumn.Warning],
						SessionId = _sessionId
					});
				}
				catch (Exception e)
				{
					_logger.Debug("Can't add the extension rule {LineNumber}, error: {Message}", lineNumber, e.Message);
				}

				return null;
			}

			List<string> locations;
			List<IEnumerable<string>> locationSegments;
			List<IEnumerable<string>> excludedLocationSegments;
			try
			{
				// One folder item can expand to several paths. A failing item aborts the whole
				// list and leaves no segments, so the rule is then dropped by the empty-locations
				// check.
				locations = SplitRuleCell(rule[(int) RuleColumn.Folder].ToLowerInvariant())
					.SelectMany(ExpandRuleLocation).ToList();

				locationSegments = locations
					.Select(l => l
						   .Split(Path.DirectorySeparatorChar)
						   .Select(s => s.Replace("\"", string.Empty))
						   .Where(s => !string.IsNullOrWhiteSpace(s)))
					.ToList();
			}
			catch (Exception e)
			{
				_logger.Error(e, "Can't expand folder location for the rule {LineNumber}, error: {Message}", lineNumber,
					e.Message);
				locationSegments = new List<IEnumerable<string>>();
			}

			try
			{
				// Exclusions are expanded the same way but are not checked for existence; on
				// failure the rule gets no folder exclusions.
				excludedLocationSegments = SplitRuleCell(rule[(int) RuleColumn.ExcludeFolders].ToLowerInvariant())
					.SelectMany(ExpandRuleLocation).ToList()
					.Select(l => l
						   .Split(Path.DirectorySeparatorChar)
						   .Select(s => s.Replace("\"", string.Empty))
						   .Where(s => !string.IsNullOrWhiteSpace(s)))
					.ToList();
			}
			catch (Exception e)
			{
				_logger.Error(e, "Can't expand folder exclusion location for the rule {LineNumber}, error: {Message}",
					lineNumber, e.Message);
				excludedLocationSegments = new List<IEnumerable<string>>();
			}

			// This resolves wildcard segments into real directories and drops paths that exist
			// neither as a directory nor as a file. Locations are then rebuilt from the surviving
			// segments, so both lists stay in the same order.
			locationSegments = GetExistingLocations(locationSegments);
			locations = locationSegments.Select(p => p.Join(Path.DirectorySeparatorChar.ToString())).ToList();

			if (!locations.Any())
			{
				return null;
			}

			// Flags are matched as whole lowercased items; invalid-shortcut mode needs both
			// shortcut and targetmissing.
			var flags = SplitRuleCell(rule[(int) RuleColumn.Flags].ToLowerInvariant());
			return new Rule(_impersonate)
			{
				Line = line,
				Id = id,
				Recursive = flags.Contains(Recursive),
				Locations = locations,
				LocationPatterns = locationSegments.Select(s => s.Select(RegexHelper.WildcardToRegex).ToArray()).ToList(),
				LocationExclusionPatterns = excludedLocationSegments.Select(s => s.Select(RegexHelper.WildcardToRegex).ToArray()).ToList(),
				NamePatterns = fileNames.Select(RegexHelper.WildcardToRegex).ToList(),
				NameExclusionPatterns = fileNamesExcluded.Select(RegexHelper.WildcardToRegex).ToList(),
				OnlyFolder = flags.Contains(IsFolder),
				OnlyEmpty = flags.Contains(IsEmpty),
				OnlyInvalidShortcut = flags.Contains(Shortcut) && flags.Contains(TargetMissing),
				Attributes = ParseAttribute(SplitRuleCell(rule[(int) RuleColumn.ExcludeAttributes].ToLowerInvariant())),
				ModifiedDate = ParseTime(rule[(int) RuleColumn.ExcludeModified].ToLowerInvariant()),
				Checked = string.Equals(rule[(int) RuleColumn.Default], _checked, StringComparison.OrdinalIgnoreCase),
				Category = rule[(int) RuleColumn.Category],
				Warning = rule[(int) RuleColumn.Warning],
				SessionId = _sessionId
			};
		}

		public void Dispose()
		{
			_umhReady.Dispose();
		}

		/// <summary>
		/// If wildcard resolution throws, the unresolved path is still checked as it stands and
		/// kept only if the file system reports it exists.
		/// </summary>
		private List<IEnumerable<string>> GetExistingLocations(List<IEnumerable<string>> locations)
		{
			var existingLocations = new List<IEnumerable<string>>();
			foreach (var path in locations)
			{
				IEnumerable<IEnumerable<string>> checkedLocations;
				try
				{
					checkedLocations = ReplaceWildcardsInLocation(path.ToList());
				}
				catch (Exception ex)
				{
					checkedLocations = new List<IEnumerable<string>> {path};
					_logger.Error(ex, "Could not check rule location: {Message}", ex.Message);
				}

				foreach (var filteredLocation in checkedLocations)
				{
					var filteredLocationAsString = filteredLocation.Join(Path.DirectorySeparatorChar.ToString());
					var locationExists = _fileSystemBackend.DirectoryExists(filteredLocationAsString) ||
					                     _fileSystemBackend.FileExistsEnv(filteredLocationAsString, false);
					if (locationExists)
					{
						existingLocations.Add(filteredLocation);
					}
				}
			}

			return existingLocations;
		}

		private IEnumerable<IEnumerable<string>> ReplaceWildcardsInLocation(List<string> locationParts)
		{
			var currentPath = new List<string>();
			var processedPartIndex = 0;
			foreach (var part in locationParts)
			{
				if (!part.Contains("*"))
				{
					currentPath.Add(part);
					processedPartIndex++;
					continue;
				}

				var (recursion, partWithoutRecursion) = GetRecursionParameters(part);
				var subDirectoryNames = GetSubDirectoryNames(currentPath.Join(Path.DirectorySeparatorChar.ToString()),
					partWithoutRecursion);
				// A single unmatched wildcard discards this whole branch, including the zero-depth
				// alternative added further down.
				if (subDirectoryNames.Length == 0)
				{
					return new List<IEnumerable<string>>();
				}

				var locationPaths = new List<IEnumerable<string>>();
				foreach (var subDirectory in subDirectoryNames)
				{
					var processedPath = new List<string>();
					processedPath.AddRange(currentPath);
					processedPath.Add(subDirectory);

					if (recursion > 1)
					{
						// This carries the remaining depth down, e.g. "<*:3>" matched as directory
						// a becomes a followed by "<*:2>".
						processedPath.Add($"<*:{recursion - 1}>");
					}

					processedPath.AddRange(locationParts.Skip(processedPartIndex + 1));

					locationPaths.AddRange(ReplaceWildcardsInLocation(processedPath));
				}

				// A variable-depth segment may also match zero levels, so the path without it is
				// expanded too. currentPath can be extended here because the loop returns right
				// after.
				if (IsVariableRecursion(part))
				{
					currentPath.AddRange(locationParts.Skip(processedPartIndex + 1));
					locationPaths.AddRange(ReplaceWildcardsInLocation(currentPath));
				}

				return locationPaths;
			}

			return new List<IEnumerable<string>> {currentPath};
		}

		/// <summary>
		/// Returns bare names (the text after the last backslash of each full path). The result is
		/// an empty array when the parent is missing or listing fails.
		/// </summary>
		private string[] GetSubDirectoryNames(string path, string searchPattern)
		{
			if (!_fileSystemBackend.DirectoryExists(path))
			{
				return Array.Empty<string>();
			}

			try
			{
				return _fileSystemBackend.GetDirectories(path, searchPattern).Select(dir => dir.FullName)
					.Select(p => p.Substring(p.LastIndexOf('\\') + 1, p.Length - (p.LastIndexOf('\\') + 1)))
					.ToArray();
			}
			catch (Exception e)
			{
				_logger.Error(e, "Cannot check if rule location {Path} with matching name {SearchPattern} exists: {Message}", path,
					searchPattern, e.Message);
				return Array.Empty<string>();
			}
		}

		private bool IsVariableRecursion(string part)
		{
			return part.StartsWith(varStarStr, StringComparison.Ordinal) && part.EndsWith(varEndStr, StringComparison.Ordinal);
		}

		/// <summary>
		/// A "&lt;*:n&gt;" part becomes pattern "*" with depth n, and an unparsable n gives depth 0
		/// because TryParse writes 0 on failure. Other parts keep their own pattern with depth 1,
		/// e.g. "temp*" gives (1, "temp*").
		/// </summary>
		private (int recursion, string part) GetRecursionParameters(string part)
		{
			var recursion = 1;
			var resultPart = part;

			if (IsVariableRecursion(part))
			{
				int.TryParse(part.Substring(3, part.Length - 4), out recursion);

				resultPart = wildcard;
			}

			return (recursion, resultPart);
		}

		/// <summary>
		/// The cell is an age in minutes, and the cutoff is now minus minutes × 600,000,000 ticks
		/// (60 s × 1000 ms × 10,000 ticks). For example, 1440 gives 24 hours ago. An empty or
		/// non-numeric cell gives DateTime.MinValue.
		/// </summary>
		private static DateTime ParseTime(string cell)
		{
			if (string.IsNullOrWhiteSpace(cell) || !long.TryParse(cell, out var minutes))
			{
				return DateTime.MinValue;
			}

			return DateTime.Now.AddTicks(-minutes * 60L * 1000L * 10000L);
		}

		/// <summary>
		/// Each FileAttributes name, lowercased, is looked up in the items, e.g. hidden and system
		/// give Hidden | System. Unknown items are ignored, and an empty list gives no attributes.
		/// </summary>
		private static FileAttributes ParseAttribute(List<string> cellContent)
		{
			var attributes = default(FileAttributes);
			if (!cellContent.Any())
			{
				return attributes;
			}

			foreach (FileAttributes attribute in Enum.GetValues(typeof(FileAttributes)))
			{
				if (cellContent.Contains(attribute.ToString().ToLowerInvariant()))
				{
					attributes |= attribute;
				}
			}

			return attributes;
		}

		/// <summary>
		/// Splits on commas, strips double quotes, lowercases and drops blank items. Items are not
		/// trimmed, so "a, b" yields "a" and " b".
		/// </summary>
		private static List<string> SplitRuleCell(string ruleCell)
		{
			return ruleCell.Split(',')
				.Select(s => s.Replace("\"", string.Empty).ToLowerInvariant())
				.Where(s => !string.IsNullOrWhiteSpace(s))
				.ToList();
		}

		/// <summary>
		/// After the helper's expansion, the first token that prefixes the path picks the expander
		/// and ends the call, so list order matters. Tokens are lowercase because cells are
		/// lowercased before this is called. Otherwise the current process's environment expands
		/// what is left, and any remaining '%' throws, which Create catches.
		/// </summary>
		private List<string> ExpandRuleLocation(string path)
		{
			_umhReady.WaitOne();
			var result = new List<string>();
			path = _userModeHelperBackend.ExpandEnvironmentVariables(path.Trim(' '));

			var expanders = new List<(string token, Action<string, List<string>> expand)>
			{
				("%recyclebin_all_drives%", ExpandRecycleBin),
				("%on_all_drives%", ExpandOnAllDrives),
				("%all_programfiles%", ExpandAllProgramFiles),
				("%all_commonprogramfiles%", ExpandCommonProgramFiles),
				("%commonappdata%", ExpandCommonAppData),
				("%for_all_users%", ExpandForAllUsers),
				("<", ExpandShellDir)
			};

			foreach (var (token, expand) in expanders)
			{
				if (path.StartsWith(token, StringComparison.Ordinal))
				{
					expand.Invoke(path, result);
					return result;
				}
			}

			path = Environment.ExpandEnvironmentVariables(path);
			if (path.Contains('%'))
			{
				throw new Exception("some tokens are not expanded: " + path);
			}

			result.Add(path);
			return result;
		}

		/// <summary>
		/// This yields three candidate bin folders per ready fixed or removable drive, e.g.
		/// C:\$recycle.bin, C:\recycled and C:\recycler; ones that don't exist are dropped later.
		/// </summary>
		private void ExpandRecycleBin(string path, List<string> result)
		{
			result.AddRange(DriveInfo.GetDrives()
				.Where(d => (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable) && d.IsReady)
				.SelectMany(d => new[] {"$recycle.bin", "recycled", "recycler"}
					.Select(r => path.Replace("%recyclebin_all_drives%", Path.Combine(d.RootDirectory.Name + r)))));
		}

		/// <summary>
		/// The trailing backslash is trimmed so the rule's own separator follows, e.g.
		/// %on_all_drives%\temp becomes C:\temp on each ready fixed or removable drive.
		/// </summary>
		private void ExpandOnAllDrives(string path, List<string> result)
		{
			result.AddRange(DriveInfo.GetDrives()
				.Where(d => (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable) && d.IsReady)
				.Select(d => path.Replace("%on_all_drives%", d.RootDirectory.Name.TrimEnd('\\'))));
		}

		/// <summary>
		/// On a 64-bit OS both the ProgramFiles and ProgramW6432 forms are added, and the existence
		/// check later removes results that don't exist.
		/// </summary>
		private void ExpandAllProgramFiles(string path, List<string> result)
		{
			result.Add(_userModeHelperBackend.ExpandEnvironmentVariables(path.Replace("%all_programfiles%", "%ProgramFiles%")));
			if (Environment.Is64BitOperatingSystem)
			{
				result.Add(_userModeHelperBackend.ExpandEnvironmentVariables(path.Replace("%all_programfiles%", "%ProgramW6432%")));
			}
		}

		private void ExpandCommonProgramFiles(string path, List<string> result)
		{
			result.Add(_userModeHelperBackend.ExpandEnvironmentVariables(path.Replace("%all_commonprogramfiles%",
				"%CommonProgramFiles%")));
			if (Environment.Is64BitOperatingSystem)
			{
				result.Add(_userModeHelperBackend.ExpandEnvironmentVariables(path.Replace("%all_commonprogramfiles%",
					"%CommonProgramW6432%")));
			}
		}

		/// <summary>
		/// Before Windows 8 the parent of the user profile folder is used in place of
		/// %programdata%.
		/// </summary>
		private void ExpandCommonAppData(string path, List<string> result)
		{
			var commonAppData = SystemInfoHelper.IsWin8OrHigher()
				? _userModeHelperBackend.ExpandEnvironmentVariables("%programdata%")
				: Path.GetDirectoryName(_userModeHelperBackend.ExpandEnvironmentVariables("%userprofile%"));
			result.Add(path.Replace("%commonappdata%", commonAppData));
		}

		private void ExpandForAllUsers(string path, List<string> result)
		{
			// Substitutes every sibling of the current profile folder for the leading
			// %for_all_users% token.
			result.AddRange(new DirectoryInfo(_userModeHelperBackend.ExpandEnvironmentVariables("%userprofile%")).Parent
				.EnumerateDirectories()
				.Select(d => path.Replace("%for_all_users%", d.FullName)));
		}

		/// <summary>
		/// The token is everything up to the first '&gt;', and its leading number is cast to
		/// Environment.SpecialFolder. For example, "&lt;26|x&gt;\cache" gives id 26, and the token
		/// is replaced by GetShlVar's path. A path matching neither pattern adds nothing, and a
		/// non-numeric id makes Convert.ToInt32 throw.
		/// </summary>
		private void ExpandShellDir(string path, List<string> result)
		{
			var token = path.Substring(0, path.IndexOf('>') + 1);
			var folderId = -1;
			if (_specialFolderPipePattern.IsMatch(path))
			{
				folderId = Convert.ToInt32(token.Substring(1, token.IndexOf('|') - 1));
			}
			else if (_specialFolderBracePattern.IsMatch(path))
			{
				folderId = Convert.ToInt32(token.Substring(1, token.IndexOf('{') - 1));
			}

			if (folderId < 0)
			{
				return;
			}

			var folder = _userModeHelperBackend.GetShlVar((Environment.SpecialFolder) folderId);
			result.Add(path.Replace(token, folder));
		}

		/// <summary>
		/// These are the column positions in a rule line, and the member count also sets the
		/// minimum number of fields Create accepts. OS is not read here.
		/// </summary>
		private enum RuleColumn
		{
			Category = 0,
			Enabled = 1,
			Default = 2,
			Warning = 3,
			Type = 4,
			Folder = 5,
			FileNames = 6,
			Flags = 7,
			ExcludeFolders = 8,
			ExcludeFileNames = 9,
			ExcludeAttributes = 10,
			ExcludeModified = 11,
			OS = 12
		}
	}
}
