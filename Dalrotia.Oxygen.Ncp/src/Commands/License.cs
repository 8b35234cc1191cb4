/*
 * Describes a license snapshot, and a LicenseMessage with no fields that is paired with it through
 * ReturnType; the License fields are plain settable values with no checks between them.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class License
    {
        public string LicenseId { get; set; }

        public bool IsExpired { get; set; }

        public bool IsWarning { get; set; }

        public string LicenseType { get; set; }

        public string SubscriptionType { get; set; }

        public int Subscription { get; set; }

        public int SeatLimit { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string ProductId { get; set; }

        /// <summary>
        /// Stored on its own and not computed from ExpirationDate here, so keeping it consistent
        /// with the dates is up to whoever fills the object.
        /// </summary>
        public long RemainingDays { get; set; }
    }
    
    [Serializable]
    public class LicenseMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{32C7413D-A8F8-4944-929E-B6A1C90B9A94}");

        public static Type ReturnType => typeof(License);

        public LicenseMessage()
        {
            Id = MessageId;
        }
    }
}
