/*
 * Describes a serializable in-product message tied to a required Trigger, with optional campaign,
 * content source and priority. Identity comes from the trigger alone: equality and hashing ignore
 * the other members.
 */
using System;
using System.Runtime.Serialization;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    [DataContract]
    public class InProductMessage
    {
        public InProductMessage(Trigger trigger)
        {
            Trigger = Guard.NotNull(trigger, nameof(trigger));
        }

        [DataMember]
        public Trigger Trigger { get; }

        [DataMember]
        public CampaignInfo CampaignInfo { get; set; }

        [DataMember]
        public ContentSource ContentSource { get; set; }

        [DataMember]
        public Priority Priority { get; set; }

        #region

        public override bool Equals(object obj)
        {
            var other = obj as InProductMessage;

            if (other == null)
            {
                return false;
            }

            // Trigger equality compares exact type and Id, so two messages are equal when their
            // triggers share an Id, whatever their campaign or priority.
            return Trigger.Equals(other.Trigger);
        }

        public override int GetHashCode()
        {
            return Trigger?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Trigger.Name;
        }

        #endregion
    }
}
