/*
 * Pairs a campaign name with a variant name as a serializable value; both must be non-blank, and
 * equality, hashing and text all use the two names together.
 */
using System.Runtime.Serialization;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    [DataContract]
    public class CampaignInfo
    {
        public CampaignInfo(string campaignName, string variantName)
        {
            CampaignName = Guard.NotNullOrWhitespace(campaignName, nameof(campaignName));
            VariantName = Guard.NotNullOrWhitespace(variantName, nameof(variantName));
        }

        [DataMember]
        public string CampaignName { get; }

        [DataMember]
        public string VariantName { get; }

        #region Object overrides

        public override bool Equals(object obj)
        {
            return obj is CampaignInfo other && CampaignName == other.CampaignName && VariantName == other.VariantName;
        }

        public override int GetHashCode()
        {
            // The tuple hash combines both names, so it agrees with Equals.
            return (CampaignName, VariantName).GetHashCode();
        }

        public override string ToString()
        {
            // For example, campaign "Spring" with variant "B" prints "Spring - B".
            return CampaignName + " - " + VariantName;
        }

        #endregion
    }
}
