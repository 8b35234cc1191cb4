/*
 * Reads INI data. ReadFromFile loads a file first, and the lookups take no file, so they query the
 * data last loaded.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    internal interface IIniFileReader
    {
        void ReadFromFile(string file);
        string GetValue(string section, string key);
        IEnumerable<(string Key, string Value)> GetSection(string section);
    }
}
