/*
 * Holds one exclusion entry parsed from a semicolon-separated line, with its text fields
 * lowercased; an entry with a fourth field is marked as version 2.
 */
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class BootExclusionEntry
    {
        public int GroupId { get; set; }

        public string Title { get; set; }

        public string Location { get; set; }

        public string Item { get; set; }

        public int Version { get; set; }

        public BootExclusionEntry()
        {
            GroupId = -1;
            Title = string.Empty;
            Location = string.Empty;
            Item = string.Empty;
            Version = 1;
        }

        public BootExclusionEntry(string data) : this()
        {
            Load(data);
        }

        /// <summary>
        /// Blank input or fewer than three fields leaves every property as it was. For
        /// "7;Name;Run", GroupId becomes 7, Title "name" and Location "run", and Version stays 1. A
        /// fourth field also sets Item and makes Version 2. A non-numeric first field makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public void Load(string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                string[] parts = data.Split(';');
                if (parts.Length >= 3)
                {
                    GroupId = Convert.ToInt32(parts[0]);
                    Title = parts[1].ToLowerInvariant();
                    Location = parts[2].ToLowerInvariant();
                    if (parts.Length >= 4)
                    {
                        Version = 2;
                        Item = parts[3].ToLowerInvariant();
                    }
                }
            }
        }
    }
}
