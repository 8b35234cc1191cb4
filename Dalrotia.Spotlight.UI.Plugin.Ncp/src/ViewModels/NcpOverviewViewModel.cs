/*
 * Backs a diagnostic page in the Security area that sends single NCP commands through the product
 * callback and writes each reply into TextBoxData, the page's output text. Most commands serialize
 * a successful payload to indented JSON and otherwise show a fixed failure message. Inputs such as
 * the product event type, MTS message ids and launch type are read from bound properties at the
 * moment a command runs. The breadcrumb trail is built once in the constructor from the parent
 * NcpViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.MtsClient.Model;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using Newtonsoft.Json;
using ILogger = Serilog.ILogger;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    public sealed class NcpOverviewViewModel : SecurityViewModelBase
    {
        private readonly INcpProductCallback _ncpCallback;
        private readonly NcpViewModel _ncpViewModel;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Output text shown before any command has run.
        /// </summary>
        private string _textboxdata = "Default Text";
        private string _mtsMessageId;
        private string _execMtsMessageId;
        private string _productEventType;
        private string _launchType;

        /// <summary>
        /// Holds two items, built in InitBreadCrumbNavigation: the Security area first, then this
        /// page.
        /// </summary>
        public List<BreadCrumbItem> BreadCrumbItems { get; set; }
        public object BreadCrumbProxyViewModel { get; private set; }

        public string TextBoxData
        {
            get => _textboxdata;
            set
            {
                _textboxdata = value;
                RaisePropertyChanged();
            }
        }

        public string MtsMessageID
        {
            get => _mtsMessageId;
            set
            {
                _mtsMessageId = value;
                RaisePropertyChanged();
            }
        }

        public string ExecMtsMessageId
        {
            get => _execMtsMessageId;
            set
            {
                _execMtsMessageId = value;
                RaisePropertyChanged();
            }
        }

        public string ProductEventType
        {
            get => _productEventType;
            set
            {
                _productEventType = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedLaunchType
        {
            // Returns the stored launch type only when it is one of LaunchTypes. Any other value,
            // including null, reads back as null, even though it is still stored and raises a
            // change notification.
            get => LaunchTypes.FirstOrDefault(t => t == _launchType);
            set
            {
                _launchType = value;
                RaisePropertyChanged();
            }
        }

        public List<string> LaunchTypes { get; }

        /// <summary>
        /// Zero-based position of the stored launch type in LaunchTypes, or -1 when it is not in
        /// the list; for example, "register" gives 2.
        /// </summary>
        public int SelectedLaunchIndex => LaunchTypes.FindIndex(m => m == _launchType);

        public NcpOverviewViewModel(
            INcpProductCallback ncpCallback,
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            NcpViewModel ncpViewModel,
            IProduct product
        )
            : base(telemetryService, translationManager, product)
        {
            _ncpCallback = ncpCallback;
            _ncpViewModel = ncpViewModel;
            // Runs before the logger and LaunchTypes are set, and reads only _ncpViewModel and
            // Product, which are already assigned at this point.
            InitBreadCrumbNavigation();

            _logger = LoggerFactory.GetLogger<NcpViewModel>(Dalrotia.Spotlight.Common.Utils.Logging.Component.UI);
            _logger.Debug("Created NcpViewModel");

            // Fixed list of launch types offered to the view; its order defines
            // SelectedLaunchIndex.
            LaunchTypes = new List<string>
            {
                "mainUi",
                "subscription",
                "register",
                "smartScan"
            };
        }

        public ICommand CPECommand
        {
            get
            {
                // Commands are looked up in GetCommand by property name. The event type is copied
                // once, so the logged value and the sent value are the same. The whole response
                // object is serialized as output, whether the call succeeded or not.
                return GetCommand(nameof(CPECommand), delegate
                {
                    var productEventType = ProductEventType;
                    _logger.Information("Capture Product Event {Type}", productEventType);
                    var response = _ncpCallback.SendCommand<ProductEventResponse>(new CaptureProductEventCommand
                    {
                        EventName = productEventType
                    });
                    TextBoxData = JsonConvert.SerializeObject(response);
                });
            }
        }

        public ICommand GetTokenCommand
        {
            get
            {
                return GetCommand(nameof(GetTokenCommand), delegate
                {
                    _logger.Information("Fetching token information");
                    var response = _ncpCallback.SendCommand<GetAuthTokenResponse>(new GetAuthTokenCommand());
                    // On success only the token string is shown; on failure a fixed message
                    // replaces the payload.
                    TextBoxData = response.Result ? response.Payload.Token : "Failed to get token";
                });
            }
        }

        public ICommand LicenseDataCommand
        {
            get
            {
                return GetCommand(nameof(LicenseDataCommand), delegate
                {
                    _logger.Information("Fetching license data");
                    var response = _ncpCallback.SendCommand<License>(new LicenseMessage());
                    TextBoxData = response.Result ? JsonConvert.SerializeObject(response.Payload, Formatting.Indented) : "Send License command failed.";
                });
            }
        }

        public ICommand ProductDataCommand
        {
            get
            {
                return GetCommand(nameof(ProductDataCommand), delegate
                {
                    _logger.Information("Fetching product data");
                    var response = _ncpCallback.SendCommand<Product>(new ProductMessage());
                    TextBoxData = response.Result ? JsonConvert.SerializeObject(response.Payload, Formatting.Indented) : "Send Product Data Request Mesage Failed.";
                });
            }
        }

        public ICommand GetSmartScanStats
        {
            get
            {
                return GetCommand(nameof(GetSmartScanStats), delegate
                {
                    _logger.Information("Fetching product data");
                    var response = _ncpCallback.SendCommand<SmartScanStats>(new SmartScanMessage());
                    TextBoxData = response.Result ? JsonConvert.SerializeObject(response.Payload, Formatting.Indented) : "Send Product Data Request Mesage Failed.";
                });
            }
        }

        public ICommand UILaunchCommand
        {
            get
            {
                return GetCommand(nameof(UILaunchCommand), () => {
                    var launchType = SelectedLaunchType;
                    _logger.Information("Launching UI {LaunchType}", launchType);
                    // The launch reply has no payload, so only Result is reported, together with
                    // the launch type that was sent.
                    var response = _ncpCallback.SendCommand<Nil>(new UILaunchRequest {
                        Type = launchType
                    });
                    TextBoxData = $"Launch UI {launchType}, result = {response.Result}";
                });
            }
        }

        public ICommand GetMtsMessagesCommand
        {
            get
            {
                return GetCommand(nameof(GetMtsMessagesCommand), delegate
                {
                    var response = _ncpCallback.SendCommand<MessageList>(new GetMtsMessages { });
                    TextBoxData = response.Result ? JsonConvert.SerializeObject(response.Payload, Formatting.Indented) : "Send GetMtsMessages failed";
                });
            }
        }

        public ICommand GetMessagesCommand
        {
            get
            {
                return GetCommand(nameof(GetMessagesCommand), delegate
                {
                    // Sends the same empty-query list request as NcpService.FetchRecords, but
                    // shows the raw records as JSON.
                    var response = _ncpCallback.SendCommand<List<MCRecordData>>(new GetMessageList { Query = new Dictionary<string, object>() });
                    TextBoxData = response.Result ? JsonConvert.SerializeObject(response.Payload, Formatting.Indented) : "Send GetMtsMessages failed";
                });
            }
        }

        public ICommand NotificationCommand
        {
            get
            {
                return GetCommand(nameof(NotificationCommand), delegate
                {
                    var mtsMessageId = MtsMessageID;
                    _logger.Information("{NotificationCommandHandler}", "Queueing display notification for message id: " + mtsMessageId);

                    // The reply carries no payload; a true Result is reported as the notification
                    // being queued for the captured id.
                    var response = _ncpCallback.SendCommand<Nil>(new DisplayNotificationMessage
                    {
                        MtsMessageID = mtsMessageId
                    });
                    TextBoxData = response.Result ? "Successfully queued display notification. Mts message id: " + mtsMessageId : "Display notification failed.";
                });
            }
        }

        public ICommand ExecImmediately
        {
            get
            {
                return GetCommand(nameof(ExecImmediately), delegate
                {
                    _logger.Information("ExecImmediately: Running immediate execution for {MessageId}", ExecMtsMessageId);

                    // The id entered in ExecMtsMessageId is sent as NcpMessageId; the reply
                    // carries only Result.
                    var response = _ncpCallback.SendCommand<Nil>(new ExecuteImmediatelyCommand
                    {
                        NcpMessageId = ExecMtsMessageId
                    });
                    TextBoxData = response.Result ? "Successfully sent exec immediately command. Mts message id: " + ExecMtsMessageId : "Execute Message Immeidately failed.";
                });
            }
        }
        
        public ICommand PurgeCommand
        {
            get
            {
                return GetCommand(nameof(PurgeCommand), delegate
                {
                    _logger.Information("Purging all messages after expiring them");
                    var response = _ncpCallback.SendCommand<List<MCRecordData>>(new GetMessageList { Query = new Dictionary<string, object>() });
                    // Output is cleared and then built line by line, with each line ending in
                    // CRLF.
                    TextBoxData = string.Empty;

                    // An empty list stops here, so no save or purge task is sent.
                    if (!response.Payload.Any())
                    {
                        TextBoxData += "No messages found\r\n";
                        return;
                    }

                    // Every message is back-dated to expire one day before now; for example, a run
                    // at noon UTC sets each expiration to noon UTC of the previous day.
                    // MessageProvider.IsAlive, for example, then treats each of these records as
                    // dead.
                    var newExpiration = DateTimeOffset.UtcNow.Subtract(TimeSpan.FromDays(1));
                    var newExpirationInMs = newExpiration.ToUnixTimeMilliseconds();
                    TextBoxData += $"Setting Expiration of {response.Payload.Count()} to {newExpiration}\r\n";
                    
                    // Each record is changed in place and saved one at a time. A failed save is
                    // only reported and does not stop the loop or the purge.
                    foreach (var message in response.Payload)
                    {
                        message.MessageExpirationTimeStamp = newExpirationInMs;
                        var saveResult = _ncpCallback.SendCommand<Nil>(new SaveMessage { Data = message});
                        TextBoxData += $"Updated Message {message.MessageId} Result: {saveResult.Result}\r\n";
                    }

                    // A one-time scheduled task is sent after all the saves, whatever their
                    // results, and its Result becomes the last output line.
                    var purgeResult = _ncpCallback.SendCommand<Nil>(new ExecuteTaskMessage
                    {
                        ScheduleTaskData = new ScheduleTaskData
                        {
                            Type = ScheduleTaskData.ScheduleType.Once
                        }
                    });
                    TextBoxData += $"Sent Execute Purge Task Message for {response.Payload.Count()} Messages, result = {purgeResult.Result}\r\n";
                });
            }
        }

        private void InitBreadCrumbNavigation()
        {
            // The proxy is the parent of NcpViewModel; both it and the view key are null when no
            // NcpViewModel was given.
            BreadCrumbProxyViewModel = _ncpViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The Security crumb can be navigated to in every main menu style except
                    // Redino, while the second crumb, for this page, never can.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Redino,
                    LocId = "MainMenuSecurity",
                    ViewKey = _ncpViewModel?.ParentDefaultViewKey
                }, new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "SecurityNcpTileTitle"
                }
            };
        }
    }

}
