/*
 * Immutable campaign id wrapper; the constructor runs the string through NotNullOrWhitespace
 * before storing it.
 */
using System;
using static Dalrotia.Common.Guards.Guard;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public sealed class CampaignId
    {
        public CampaignId(string id)
        {
            Id = NotNullOrWhitespace(id, nameof(id));
        }

        public string Id { get; }
    }
}
