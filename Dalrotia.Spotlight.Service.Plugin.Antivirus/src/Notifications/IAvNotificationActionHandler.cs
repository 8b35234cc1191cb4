/*
 * Names notification commands and declares the handler events they raise.
 */
using System;
using Dalrotia.Spotlight.Service.Core.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    /// <summary>
    /// These are const strings, so their values are compiled into every assembly that uses them.
    /// Changing one requires rebuilding those assemblies, or they keep the old value.
    /// </summary>
    internal static class CommandNames
    {
        public const string CancelRestart = "cancel_restart";
        public const string OpenRescue = "open_rescue_medium_instructions";
        public const string UnblockDomain = "unblock_domain";
        public const string AllowDomain = "allow_domain";
        public const string UnblockUnsafeConnection = "unblock_unsafe_connection";
        public const string AllowMaliciousDownload = "allow_malicious_download";
    }

    /// <summary>
    /// Adds five events to the base notification action handler. Four of them carry
    /// DomainEventArgs, and the reboot event carries RebootPostponedEventArgs.
    /// </summary>
    internal interface IAvNotificationActionHandler : INotificationActionHandler
    {
        event EventHandler<RebootPostponedEventArgs> RebootPostponed;
        event EventHandler<DomainEventArgs> DomainUnblocked;
        event EventHandler<DomainEventArgs> DomainAllowed;
        event EventHandler<DomainEventArgs> AllowedAccessToUnsafeConnection;
        event EventHandler<DomainEventArgs> MaliciousDownloadAllowed;
    }
}
