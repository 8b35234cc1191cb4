/*
 * Builds extra named properties for an update file from the current version and a component id.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalrotia.Spotlight.Common.Updater.Tracking;

internal interface IUpdatePropertiesProvider
{
    IReadOnlyDictionary<string, object> GetAdditionalProperties(FileInfo updateFileInfo, string currentVersion, string componentId);
}
