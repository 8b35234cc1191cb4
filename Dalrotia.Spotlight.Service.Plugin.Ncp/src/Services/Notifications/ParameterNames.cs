/*
 * Names notification parameters as string constants to be used as keys. Each value spells out its
 * constant's name exactly, so renaming a constant leaves its key unchanged, while editing a value
 * changes the key that every user reads or writes.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications
{
    internal static class ParameterNames
    {
        /// <summary>
        /// Differs from Id, which is a separate key; the two are not interchangeable.
        /// </summary>
        public const string MtsMessageId = "MtsMessageId";

        public const string Id = "Id";

        /// <summary>
        ///     PopupNotification/OverlayNotification.PopupType property path, otherwise not present
        /// </summary>
        public const string Type = "Type"; 
        
        public const string CampaignId = "CampaignId";

        public const string Variant = "Variant";

        public const string Category = "Category";
        
        public const string ContentId = "ContentId";
        
        public const string ContentVersion = "ContentVersion";

        public const string Succeeded = "Succeeded";
        
        public const string EventName = "EventName";
        
        public const string HttpStatus = "HttpStatus";
        
        public const string RequestStatus = "RequestStatus";
        
        public const string RequestId = "RequestId";
        
        public const string Payload = "Payload";
    }
}
