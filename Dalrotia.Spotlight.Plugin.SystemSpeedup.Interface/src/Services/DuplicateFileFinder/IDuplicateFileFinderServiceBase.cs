/*
 * Defines the duplicate file finder contract plus shared string constants for three table names
 * and two keys. Progress comes through an event, settings are loaded and saved through dedicated
 * calls, and most operations return only a DefaultResponse.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder
{
    /// <summary>
    /// These are const fields, so their values are embedded in referencing assemblies at compile
    /// time, and changing one means rebuilding those callers too.
    /// </summary>
    public static class DuplicateFilesDefinitions
    {
        public const string SearchPathsTableName = "SearchPaths";
        public const string FileTypesTableName = "FileTypes";
        public const string ResultItemsTableName = "ResultItems";

        /// <summary>
        /// The key constants start with a slash, unlike the table names.
        /// </summary>
        public const string IgnoreSmallFilesKey = "/IgnoreSmallFiles";
        public const string TestStartKey = "/Test";
    }

    public interface IDuplicateFileFinderServiceBase
    {
        /// <summary>
        /// Uses the generic EventHandler, so subscribers receive the sender and a
        /// DuplicateFileFinderProgressResponseArgs.
        /// </summary>
        event EventHandler<DuplicateFileFinderProgressResponseArgs> ProgressChanged;

        DefaultResponse StartScan(DuplicateFileFinderStartScanArgs args);

        DefaultResponse StartClean();

        DefaultResponse Cancel();

        GetDuplicateFilesResponse GetDuplicateFiles();

        DefaultResponse SelectFile(DuplicateFileFinderSelectArgs args);

        DuplicateFileFinderSettingsResponse LoadSettings();

        DefaultResponse SaveSettings(DuplicateFileFinderSettingsArgs args);

        DefaultResponse GetStatus();
    }
}
