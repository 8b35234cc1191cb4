/*
 * Maps each scan profile to an .avp file name and directory, and converts between profile values
 * and those files. Map is an expression-bodied property, so every read builds a fresh dictionary.
 * GetProfileFullPath reads it twice per call.
 */
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
	public static class AntivirusProfiles
	{
		private static readonly string ProfileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dalrotia\\Antivirus\\PROFILES");

		private static readonly string ProgramFilesDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Dalrotia\\Antivirus");

		/// <summary>
		/// Custom has an empty name and directory, and Full and Quick have an empty directory, so
		/// their full paths are the bare file name or empty.
		/// </summary>
		public static Dictionary<AvScanProfile, (string FileName, string DirPath)> Map => new Dictionary<AvScanProfile, (string, string)>
		{
			{
				AvScanProfile.Custom,
				(string.Empty, string.Empty)
			},
			{
				AvScanProfile.Full,
				("sysscan.avp", string.Empty)
			},
			{
				AvScanProfile.Quick,
				("quicksysscan.avp", string.Empty)
			},
			{
				AvScanProfile.Rootkit,
				("rootkit.avp", ProfileDir)
			},
			{
				AvScanProfile.FolderScan,
				("folder.avp", ProfileDir)
			},
			{
				AvScanProfile.LocalHardDrives,
				("alldiscs.avp", ProgramFilesDir)
			},
			{
				AvScanProfile.RemovableDrives,
				("rmdiscs.avp", ProgramFilesDir)
			},
			{
				AvScanProfile.LocalDrives,
				("alldrives.avp", ProgramFilesDir)
			},
			{
				AvScanProfile.MyDocuments,
				("mydocs.avp", ProgramFilesDir)
			},
			{
				AvScanProfile.Processes,
				("process.avp", ProgramFilesDir)
			},
			{
				AvScanProfile.SystemDir,
				("sysdir.avp", ProgramFilesDir)
			}
		};

		public static string GetProfileFullPath(AvScanProfile profile)
		{
			// Item2 is the directory and Item1 the file name. For Quick, Path.Combine("",
			// "quicksysscan.avp") gives "quicksysscan.avp". A profile absent from Map throws
			// KeyNotFoundException.
			return System.IO.Path.Combine(Map[profile].Item2, Map[profile].Item1);
		}

		public static AvScanProfile GetScanProfile(string profile)
		{
			// GetFileName strips any directory, so a path ending in rootkit.avp yields Rootkit.
			// The comparison is ordinal and case-sensitive. An empty string matches Custom's empty
			// file name. On no match, the Key is the enum's default value.
			return Map.FirstOrDefault((KeyValuePair<AvScanProfile, (string FileName, string DirPath)> item) => item.Value.FileName.Equals(Path.GetFileName(profile))).Key;
		}
	}
}
