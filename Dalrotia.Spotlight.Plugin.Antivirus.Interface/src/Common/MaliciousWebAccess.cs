/*
 * Builds an immutable view of a web access that matched categories, turning raw integer ids into
 * MaliciousWebCategory values and flagging whether any of them is security relevant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public class MaliciousWebAccess
    {
        public MaliciousWebAccess(string domain,
                                  IEnumerable<int> categories,
                                  string processPath)
        {
            Domain = domain;
            // Ids not defined in MaliciousWebCategory are dropped rather than cast, so Categories
            // holds only known values; e.g. an input of an undefined id yields an empty list.
            Categories = categories
                .Where(id => Enum.IsDefined(typeof(MaliciousWebCategory), id))
                .Select(categoryId => (MaliciousWebCategory)categoryId)
                .ToList();
            // True when at least one category also appears in SecurityRelevantCategories; an empty
            // category list gives false.
            IsSecurityRelevant = SecurityRelevantCategories.Intersect(Categories).Any();
            ProcessPath = processPath;
        }

        public string Domain { get; }

        public List<MaliciousWebCategory> Categories { get; }

        public bool IsSecurityRelevant { get; }

        public string ProcessPath { get; }

        /// <summary>
        /// As a static field initializer, this array is set before any instance is constructed, so
        /// the constructor can use it even though it is declared below.
        /// </summary>
        private static readonly MaliciousWebCategory[] SecurityRelevantCategories =
        {
            MaliciousWebCategory.Malware,
            MaliciousWebCategory.Phishing,
            MaliciousWebCategory.Spam,
            MaliciousWebCategory.Pua,
            MaliciousWebCategory.Pua2,
            MaliciousWebCategory.UnwantedSearchEngine,
        };
    }
}
