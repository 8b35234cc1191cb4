/*
 * Turns user actions on in-product messages into named commands and forwards them. Each public
 * helper packs a fixed command name and its arguments into JSON parameters, then routes them
 * through ExecuteAsync. ExecuteAsync first lets every matching local message action handler react,
 * then sends an ExecuteActionArgs to the notification service on a thread-pool thread. Failures
 * anywhere on that path are logged as warnings and never thrown back to the caller.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.Arguments;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Application.Messaging.ViewModels.Firewall.AppTemporarilyBlocked;
using DryIoc;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Models
{
	/// <summary>
	/// Transient reuse gives each resolver its own instance, and the object holds no mutable state
	/// beyond its injected dependencies.
	/// </summary>
	[Reuse(ReuseType.Transient), ExportEx(typeof(INotificationModel))]
	internal class NotificationModel : INotificationModel
	{
		/// <summary>
		/// Logger tagged with the messaging-service component; it is written to only when
		/// ExecuteAsync fails.
		/// </summary>
		private readonly ILogger _logger = LoggerFactory.GetLogger<NotificationModel>(Component.MessagingService);

		private readonly INotificationServiceClient _notificationService;
		/// <summary>
		/// Handlers are checked in collection order for every command, and several may accept the
		/// same command, in which case each of them runs.
		/// </summary>
		private readonly IReadOnlyCollection<IMessageActionHandler> _messageActionHandlers;
		private readonly ITaskRunner _taskRunner;

		public NotificationModel(
			INotificationServiceClient notificationService,
			ITaskRunner taskRunner,
			IReadOnlyCollection<IMessageActionHandler> messageActionHandlers)
		{
			_notificationService = notificationService;
			_taskRunner = taskRunner;
			_messageActionHandlers = messageActionHandlers;
		}

		/// <summary>
		/// Local handlers run synchronously on the caller's thread before the service is called. If
		/// one throws, the remaining handlers and the service call are skipped and the exception
		/// lands in the catch below. The returned task therefore completes without faulting, and
		/// only the exception message is logged.
		/// </summary>
		public async Task ExecuteAsync(InProductMessageActionExecutedEventArgs e)
		{
			try
			{
				_messageActionHandlers
					.Where(handler => handler.CanHandle(e.Command))
					.ForEach(handler => handler.HandleCommand(e.Command, e.Parameters));

				// The service call is moved to a pool thread and awaited, so the caller resumes
				// only after ExecuteAction has returned or thrown.
				await _taskRunner.RunOnThreadPoolThread(() =>
				{
					// Pairs the command and its parameters with the originating message.
					var executeActionArgs = new ExecuteActionArgs
					{
						NotificationAction = new NotificationAction(e.Command, e.Parameters),
						Message = e.Message
					};

					_notificationService.ExecuteAction(executeActionArgs);
				});
			}
			catch (System.Exception ex)
			{
				_logger.Warning("ExecuteAsync failed: {Message}", ex.Message);
			}
		}

		/// <summary>
		/// Allow, block and block-once share the same four-field payload from
		/// CreateApplyRuleActionParameters and differ only in the command name.
		/// </summary>
		public async Task AllowAppAsync(InProductMessage message, BlockedApplication blockedApplication)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "allow_app",
				Message = message,
				Parameters = CreateApplyRuleActionParameters(blockedApplication)
			});
		}

		/// <summary>
		/// Allow-domain, malicious-download and unblock-domain all send a single Domain field.
		/// </summary>
		public async Task AllowDomainAsync(InProductMessage message, string domain)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "allow_domain",
				Message = message,
				Parameters = new JObject
				{
					["Domain"] = domain
				}
			});
		}

		public async Task AllowMaliciousDownloadAsync(InProductMessage message, string domain)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "allow_malicious_download",
				Message = message,
				Parameters = new JObject
				{
					["Domain"] = domain
				}
			});
		}

		/// <summary>
		/// Both behaviour-detection commands identify the detected item by its Id alone.
		/// </summary>
		public async Task BehaviorDetectionAllowAsync(InProductMessage message, string itemId)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "behavior_detection_allow",
				Message = message,
				Parameters = new JObject
				{
					["Id"] = itemId
				}
			});
		}

		public async Task BehaviorDetectionCloseNotificationAsync(InProductMessage message, string itemId)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "behavior_detection_closeNotification",
				Message = message,
				Parameters = new JObject
				{
					["Id"] = itemId
				}
			});
		}

		public async Task BlockAppAsync(InProductMessage message, BlockedApplication blockedApplication)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "block_app",
				Message = message,
				Parameters = CreateApplyRuleActionParameters(blockedApplication)
			});
		}

		public async Task BlockAppOnceAsync(InProductMessage message, BlockedApplication blockedApplication)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "block_app_once",
				Message = message,
				Parameters = CreateApplyRuleActionParameters(blockedApplication)
			});
		}

		/// <summary>
		/// Commands without extra data leave Parameters unset, so whatever default the event args
		/// carry is passed on.
		/// </summary>
		public async Task CancelRestartAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "cancel_restart",
				Message = message
			});
		}

		/// <summary>
		/// Only the two-letter ISO code of the culture is sent; for example, de-DE becomes "de". A
		/// null culture throws while the args are built, before ExecuteAsync's catch can log it.
		/// </summary>
		public async Task EppRepairContactSupportAsync(InProductMessage message, CultureInfo language)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "epp_repair_contact_support",
				Message = message,
				Parameters = new JObject
				{
					["Language"] = language.TwoLetterISOLanguageName
				}
			});
		}

		public async Task EppRepairOpenProductAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "epp_repair_open_product",
				Message = message
			});
		}

		public async Task EppRepairRestartServiceAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "epp_repair_restart_service",
				Message = message
			});
		}

		public async Task OpenQuarantineAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "open_quarantine",
				Message = message
			});
		}

		/// <summary>
		/// Uses the same language encoding as the support command: only the two-letter code of the
		/// culture is sent.
		/// </summary>
		public async Task OpenRescueMediumInstructionsAsync(InProductMessage message, CultureInfo language)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "open_rescue_medium_instructions",
				Message = message,
				Parameters = new JObject
				{
					["Language"] = language.TwoLetterISOLanguageName
				}
			});
		}

		public async Task RestartComputerAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "restart_computer",
				Message = message
			});
		}

		public async Task ShowFirewallAddRuleDialogAsync(InProductMessage message, BlockedApplication blockedApplication)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_firewall_add_rule_dialog",
				Message = message,
				Parameters = CreateRulePathParameters(blockedApplication)
			});
		}

		/// <summary>
		/// IP rule commands nest id and ip_address under query_params, unlike the path-based rule
		/// commands, which send only app_path.
		/// </summary>
		public async Task ShowFirewallAddIpRuleDialogAsync(InProductMessage message, string ruleId, string ipAddress)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_firewall_add_ip_rule_dialog",
				Message = message,
				Parameters = new JObject
				{
					["query_params"] = new JObject
					{
						["id"] = ruleId,
						["ip_address"] = ipAddress
					}
				}
			});
		}

		public async Task ShowFirewallRuleDetailsAsync(InProductMessage message, BlockedApplication blockedApplication)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_firewall_rule_details",
				Message = message,
				Parameters = CreateRulePathParameters(blockedApplication)
			});
		}

		public async Task ShowFirewallIpRuleDetailsAsync(InProductMessage message, string ruleId, string ipAddress)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_firewall_ip_rule_details",
				Message = message,
				Parameters = new JObject
				{
					["query_params"] = new JObject
					{
						["id"] = ruleId,
						["ip_address"] = ipAddress
					}
				}
			});
		}

		public async Task ShowFirewallRulesAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_firewall_rules",
				Message = message
			});
		}

		/// <summary>
		/// Each settings command opens its settings area by command name alone, with no parameters.
		/// </summary>
		public async Task ShowSettingsRealtimeProtectionAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_settings_rtp",
				Message = message
			});
		}

		public async Task ShowSettingsVirusScanAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_settings_virus_scan",
				Message = message
			});
		}

		public async Task ShowSettingsWebProtectionAsync(InProductMessage message)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_settings_webprotection",
				Message = message
			});
		}

		public async Task StartAvScanAsync(InProductMessage message, string scanRootPath, string volumeName, string scanName)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "start_av_scan",
				Message = message,
				Parameters = new JObject
				{
					["RootPath"] = scanRootPath,
					["VolumeName"] = volumeName,
					["ScanName"] = scanName
				}
			});
		}

		/// <summary>
		/// Format "B" writes the network id with hyphens inside braces, as
		/// {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
		/// </summary>
		public async Task StayConnectedAsync(InProductMessage message, string connectionName, System.Guid networkId)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "stay_connected_and_block",
				Message = message,
				Parameters = new JObject
				{
					["ConnectionName"] = connectionName,
					["NetworkId"] = networkId.ToString("B")
				}
			});
		}

		/// <summary>
		/// Sends the same ConnectionName and braced NetworkId payload as StayConnectedAsync; only
		/// the command name differs.
		/// </summary>
		public async Task TrustNetworkAsync(InProductMessage message, string connectionName, System.Guid networkId)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "trust_network",
				Message = message,
				Parameters = new JObject
				{
					["ConnectionName"] = connectionName,
					["NetworkId"] = networkId.ToString("B")
				}
			});
		}

		public async Task UnblockDomainAsync(InProductMessage message, string domain)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "unblock_domain",
				Message = message,
				Parameters = new JObject
				{
					["Domain"] = domain
				}
			});
		}

		/// <summary>
		/// The thumbprint is forwarded unchanged, alongside the domain of the blocked connection.
		/// </summary>
		public async Task UnblockUnsafeConnectionAsync(InProductMessage message, string domain, string thumbprint)
		{
			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "unblock_unsafe_connection",
				Message = message,
				Parameters = new JObject
				{
					["Domain"] = domain,
					["Thumbprint"] = thumbprint
				}
			});
		}

		/// <summary>
		/// Copies each key/value pair into a query_params object under the show_plans_antivirus
		/// command. An empty dictionary sends an empty object, and a null dictionary throws before
		/// any handler runs.
		/// </summary>
		public async Task ShowRtpUpsellAsync(InProductMessage message, IReadOnlyDictionary<string, string> queryParams)
		{
			var queryParamsObject = new JObject();

			foreach (var key in queryParams.Keys)
			{
				queryParamsObject[key] = queryParams[key];
			}

			await ExecuteAsync(new InProductMessageActionExecutedEventArgs
			{
				Command = "show_plans_antivirus",
				Message = message,
				Parameters = new JObject
				{
					["query_params"] = queryParamsObject
				}
			});
		}

		/// <summary>
		/// Id carries the DetectionId, and the trust level is sent as a JSON string produced by
		/// ToString.
		/// </summary>
		private static JObject CreateApplyRuleActionParameters(BlockedApplication blockedApplication)
		{
			return new JObject
			{
				["Id"] = blockedApplication.DetectionId,
				["Name"] = blockedApplication.Name,
				["Path"] = blockedApplication.Path,
				["TrustLevel"] = blockedApplication.CurrentTrustLevel.ToString()
			};
		}

		/// <summary>
		/// Wraps only the application path as query_params.app_path; both the add-rule dialog and
		/// the rule-details commands use it.
		/// </summary>
		private static JObject CreateRulePathParameters(BlockedApplication blockedApplication)
		{
			return new JObject
			{
				["query_params"] = new JObject
				{
					["app_path"] = blockedApplication.Path
				}
			};
		}
	}
}
