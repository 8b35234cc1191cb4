/*
 * Describes one stored profile row, holding a rule id and its enabled flag. The two-argument
 * constructor builds rows for saving, and nothing here sets Id.
 */
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.PrivacyProfile
{
    public class DbPrivacyProfileStorageItem
    {
        public int Id { get; set; }
        public int RuleId { get; set; }
        public bool IsEnabled { get; set; }

        public DbPrivacyProfileStorageItem() { }

        public DbPrivacyProfileStorageItem(int ruleId, bool isEnabled)
        {
            RuleId = ruleId;
            IsEnabled = isEnabled;
        }
    }
}
