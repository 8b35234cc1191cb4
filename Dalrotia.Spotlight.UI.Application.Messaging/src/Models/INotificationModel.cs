/*
 * Declares the asynchronous operations behind in-product notification actions: one general entry
 * point that takes the action-executed event arguments, plus one method per concrete action. Every
 * concrete method takes the InProductMessage the action came from as its first argument. It is
 * followed only by the data that action needs, such as a BlockedApplication, a domain, a firewall
 * rule id with an IP address, a network name and Guid, scan paths, a culture or query parameters.
 * All members return Task, so callers await completion and observe failures through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Models
{
    internal interface INotificationModel
    {
        Task ExecuteAsync(InProductMessageActionExecutedEventArgs e);

        /// <summary>
        /// Each of the five app-related actions identifies its target through the same
        /// BlockedApplication value: allow, block, block once, add rule and rule details.
        /// </summary>
        Task AllowAppAsync(InProductMessage message, BlockedApplication blockedApplication);

        Task AllowDomainAsync(InProductMessage message, string domain);

        Task AllowMaliciousDownloadAsync(InProductMessage message, string domain);

        Task BehaviorDetectionAllowAsync(InProductMessage message, string itemId);

        Task BehaviorDetectionCloseNotificationAsync(InProductMessage message, string itemId);

        Task BlockAppAsync(InProductMessage message, BlockedApplication blockedApplication);

        Task BlockAppOnceAsync(InProductMessage message, BlockedApplication blockedApplication);

        Task CancelRestartAsync(InProductMessage message);
        
        /// <summary>
        /// This and OpenRescueMediumInstructionsAsync are the only members that receive a
        /// CultureInfo argument.
        /// </summary>
        Task EppRepairContactSupportAsync(InProductMessage message, CultureInfo language);
        
        Task EppRepairOpenProductAsync(InProductMessage message);
        
        Task EppRepairRestartServiceAsync(InProductMessage message);
        
        Task OpenQuarantineAsync(InProductMessage message);
        
        Task OpenRescueMediumInstructionsAsync(InProductMessage message, CultureInfo language);
        
        Task RestartComputerAsync(InProductMessage message);
        
        Task ShowFirewallAddRuleDialogAsync(InProductMessage message, BlockedApplication blockedApplication);
        
        /// <summary>
        /// The IP-rule variants carry the rule id and address as two separate strings instead of a
        /// BlockedApplication.
        /// </summary>
        Task ShowFirewallAddIpRuleDialogAsync(InProductMessage message, string ruleId, string ipAddress);
        
        Task ShowFirewallRuleDetailsAsync(InProductMessage message, BlockedApplication blockedApplication);
        
        Task ShowFirewallIpRuleDetailsAsync(InProductMessage message, string ruleId, string ipAddress);
        
        Task ShowFirewallRulesAsync(InProductMessage message);

        Task ShowSettingsRealtimeProtectionAsync(InProductMessage message);
        
        Task ShowSettingsVirusScanAsync(InProductMessage message);
        
        Task ShowSettingsWebProtectionAsync(InProductMessage message);
        
        Task StartAvScanAsync(InProductMessage message, string scanRootPath, string volumeName, string scanName);
        
        /// <summary>
        /// Takes the same connection name and network Guid parameters as TrustNetworkAsync.
        /// </summary>
        Task StayConnectedAsync(InProductMessage message, string connectionName, Guid networkId);
        
        Task TrustNetworkAsync(InProductMessage message, string connectionName, Guid networkId);

        Task UnblockDomainAsync(InProductMessage message, string domain);
        
        Task UnblockUnsafeConnectionAsync(InProductMessage message, string domain, string thumbprint);
        
        Task ShowRtpUpsellAsync(InProductMessage message, IReadOnlyDictionary<string, string> queryParams);
    }
}
