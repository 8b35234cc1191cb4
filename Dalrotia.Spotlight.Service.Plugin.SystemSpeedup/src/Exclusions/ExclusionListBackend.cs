/*
 * Provides two exclusion sources. The static source is a read-only definitions file next to the
 * program, filtered by a type prefix per line and expanded through the user-mode helper. The user
 * source is per-type text files under the common application data folder, one entry per line,
 * mirrored in memory lists that DeleteRange edits before rewriting the whole file. Load and Save
 * on user lists log errors and return an empty response or false instead of throwing.
 */
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Definitions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Common.Utils;
using Environment = System.Environment;
using IEnvironment = Dalrotia.Spotlight.Common.Utils.IEnvironment;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Exclusions
{
	[ExportEx("StaticExclusions", typeof(IExclusionListBackend))]
	public class StaticExclusionListBackend : IExclusionListBackend
	{
		private readonly IDefinitionFile _definitionFile;
		private readonly IUserModeHelperBackend _userModeHelperBackend;
		private readonly ILogger _logger = LoggerFactory.GetLogger<StaticExclusionListBackend>(Common.Utils.Logging.Component.Junk);
		/// <summary>
		/// Resolved against the application base directory, not the working directory.
		/// </summary>
		private readonly string _exclusionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "exclusions.sdf");

		public StaticExclusionListBackend(IDefinitionFile definitionFile, IUserModeHelperBackend userModeHelperBackend)
		{
			_definitionFile = definitionFile;
			_userModeHelperBackend = userModeHelperBackend;
		}

		public ExclusionListResponse Load(ExclusionType exclusionType, int sessionId)
		{
			// The session is set on the shared helper before ReadExclusionsFromFile calls its
			// ExpandEnvironmentVariables.
			_userModeHelperBackend.SessionId = sessionId;

			return new ExclusionListResponse
			{
				Exclusions = ReadExclusionsFromFile(exclusionType),
				Response = Common.Interface.Response.EResponse.Ok,
				Result = true
			};
		}

		public bool Save(ExclusionType exclusionType, IEnumerable<string> list)
		{
			throw new NotSupportedException("Adding new exclusions is not supported.");
		}

		public bool DeleteRange(ExclusionType exclusionType, IEnumerable<string> list)
		{
			throw new NotSupportedException("Deleting exclusions is not supported.");
		}

		private List<string> ReadExclusionsFromFile(ExclusionType exclusionType)
		{
			var exclusions = new List<string>();

			// A null result is logged and gives an empty list rather than an exception.
			var contents = _definitionFile.ReadText(_exclusionsFile);
			if (contents == null)
			{
				_logger.Error("Could not read exclusions file {ExclusionsFile}", _exclusionsFile);
				return exclusions;
			}

			// Carriage returns are stripped so CRLF and LF files split into the same lines.
			var lines = new List<string>(contents.Replace("\r", string.Empty).Split('\n'));
			if (lines.Count > 0)
			{
				foreach (var line in lines)
				{
					if (string.IsNullOrWhiteSpace(line))
					{
						continue;
					}

					// Expects one prefix character and then the type name, matched
					// case-insensitively. A line shorter than 1 plus the type name's length is
					// skipped.
					if (line.Length > exclusionType.ToString().Length && line.Substring(1, exclusionType.ToString().Length).StartsWith(exclusionType.ToString(), StringComparison.OrdinalIgnoreCase))
					{
						// Everything after the first '=' is the value. For the line
						// '+File=%TEMP%\x' and type File, Substring(1, 4) is 'File' and the value
						// is '%TEMP%\x'. Without '=', IndexOf gives -1 and the whole line becomes
						// the value.
						var value = line.Substring(line.IndexOf("=", StringComparison.OrdinalIgnoreCase) + 1);
						// Lines starting with '-' match the type but are left out.
						if (line[0] != '-')
						{
							var expandedValue = _userModeHelperBackend.ExpandEnvironmentVariables(value);
							exclusions.Add(expandedValue);
						}
					}
				}
			}

			return exclusions;
		}
	}

	/// <summary>
	/// Per-machine exclusion files under CommonApplicationData, one file per type. The in-memory
	/// lists mirror the last Load or Save, so DeleteRange only works on what was loaded or saved.
	/// </summary>
	[ExportEx("UserExclusions", typeof(IExclusionListBackend))]
	public class UserExclusionListBackend : IExclusionListBackend
	{
		private readonly ILogger _logger = LoggerFactory.GetLogger<UserExclusionListBackend>(Common.Utils.Logging.Component.Junk);
		private readonly IFileSystemBackend _fileSystemBackend;

		private readonly List<string> _fileExclusions = new List<string>();
		private readonly List<string> _registryExclusions = new List<string>();
		private readonly List<string> _cookieExclusions = new List<string>();
		private readonly List<string> _bootList = new List<string>();

		private readonly string _exclusionsDir;

		public UserExclusionListBackend(IFileSystemBackend fileSystemBackend, IEnvironment environment)
		{
			_fileSystemBackend = fileSystemBackend;
			// For example, this gives C:\ProgramData\Dalrotia\<ProductName>\ with a trailing
			// separator, so file names are appended directly.
			_exclusionsDir = environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Dalrotia\\" + ProductDefinitions.ProductName + "\\";
		}

		public ExclusionListResponse Load(ExclusionType exclusionType, int sessionId)
		{
			try
			{
				// Types with no file name fall through to the empty response below rather than
				// throwing.
				var file = GetExclusionFileName(exclusionType);

				if (!string.IsNullOrEmpty(file))
				{
					var items = LoadFromFile(file);

					// Refreshing the cache from disk is what lets a later DeleteRange remove
					// entries read from the file.
					GetExclusionList(exclusionType).Clear();
					GetExclusionList(exclusionType).AddRange(items);

					return new ExclusionListResponse
					{
						Exclusions = items,
						Result = true,
						Response = Common.Interface.Response.EResponse.Ok
					};
				}
			}
			catch (Exception e)
			{
				_logger.Fatal(e, "Error in Exclusion List {Message}", e.Message);
			}

			return new ExclusionListResponse();
		}

		public bool Save(ExclusionType exclusionType, IEnumerable<string> list)
		{
			try
			{
				// The copy is needed because DeleteRange passes the cached list itself. Save
				// clears that list and refills it from this copy; without the copy, clearing would
				// empty the data being saved.
				var tempList = new List<string>();
				tempList.AddRange(list);
				var fileToSave = GetExclusionFileName(exclusionType);
				// This writes the file and then replaces the cached list with what was written.
				SaveToFile(fileToSave, tempList);
				var cached = GetExclusionList(exclusionType);
				cached.Clear();
				cached.AddRange(tempList);
			}
			catch (Exception e)
			{
				_logger.Error(e, "Can't save exclusions, error = {Message}", e.Message);
				return false;
			}

			return true;
		}

		public bool DeleteRange(ExclusionType exclusionType, IEnumerable<string> list)
		{
			try
			{
				// Removes only the first occurrence of each requested item, and only from the
				// cached list, which is then saved as the whole file.
				var exclusions = GetExclusionList(exclusionType);

				foreach (var exclusion in list)
				{
					var index = exclusions.IndexOf(exclusion);
					if (index >= 0)
					{
						exclusions.RemoveAt(index);
					}
				}

				return Save(exclusionType, exclusions);
			}
			catch (Exception e)
			{
				_logger.Error(e, "Can't delete exclusions, error = {Message}", e.Message);
				return false;
			}
		}

		private string GetExclusionFileName(ExclusionType exclusionType)
		{
			switch (exclusionType)
			{
				case ExclusionType.File:
					return _exclusionsDir + "FileExclusions.ini";

				case ExclusionType.Registry:
					return _exclusionsDir + "RegistryExclusions.ini";

				case ExclusionType.Boot:
					return _exclusionsDir + "BootExclusions.ini";

				case ExclusionType.Cookie:
					return _exclusionsDir + "CookieExclusions.ini";

				default:
					// An empty name makes Load return an empty response and SaveToFile do nothing.
					return string.Empty;
			}
		}

		private List<string> GetExclusionList(ExclusionType exclusionType)
		{
			switch (exclusionType)
			{
				case ExclusionType.File:
					return _fileExclusions;

				case ExclusionType.Registry:
					return _registryExclusions;

				case ExclusionType.Cookie:
					return _cookieExclusions;

				case ExclusionType.Boot:
					return _bootList;

				default:
					// Other types get a new throwaway list, so changes to it are not kept.
					return new List<string>();
			}
		}

		private List<string> LoadFromFile(string fileName)
		{
			var items = new List<string>();

			// A missing or blank file counts as an empty list, not an error.
			if (!_fileSystemBackend.FileExists(fileName))
			{
				return items;
			}

			var contents = _fileSystemBackend.ReadAllText(fileName);
			if (string.IsNullOrWhiteSpace(contents))
			{
				return items;
			}

			var lines = new List<string>(contents.Replace("\r", string.Empty).Split('\n'));
			if (lines.Count > 0)
			{
				foreach (var line in lines)
				{
					if (string.IsNullOrWhiteSpace(line))
					{
						continue;
					}

					items.Add(line);
				}
			}

			return items;
		}

		private void SaveToFile(string fileName, List<string> exclusions)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return;
			}

			// An empty list deletes the file instead of writing an empty one; LoadFromFile reads
			// the missing file as empty.
			if (exclusions.Count == 0)
			{
				_fileSystemBackend.DeleteFile(fileName);
				return;
			}

			// Joined with the platform newline. LoadFromFile strips carriage returns, so reading
			// it back gives the same lines, minus blank ones.
			_fileSystemBackend.WriteAllText(fileName, string.Join(Environment.NewLine, exclusions));
		}
	}
}
