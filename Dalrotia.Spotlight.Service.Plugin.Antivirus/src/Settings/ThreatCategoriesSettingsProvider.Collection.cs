using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    /// <summary>
    /// The categories are one setting read from and written to the engine; like the other engine
    /// providers this one has no settings collection and no defaults to reset to.
    /// </summary>
    partial class ThreatCategoriesSettingsProvider
    {
        public IEnumerable<Setting> GetSettingsCollection()
        {
            return new List<Setting>();
        }

        public bool SetSettingsCollection(IEnumerable<Setting> settings)
        {
            throw new NotSupportedException();
        }

        public T Reset<T>(string name)
        {
            throw new NotSupportedException();
        }
    }
}
