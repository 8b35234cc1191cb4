/*
 * Exposes the antivirus quarantine to a client process: listing, restoring and deleting
 * quarantined items, and checking whether those actions need a password. The list, restore and
 * delete calls return at once and run the quarantine work on a thread-pool task. Their outcomes
 * arrive later through the ItemsReady, ItemsRestored and ItemsDeleted events. The constructor ties
 * each of those events, and the quarantine's own ItemsChanged notification, to SendEvent under the
 * event's name, so raising one is what carries a result back. Password checks read the antivirus
 * configuration synchronously.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusQuarantineServiceHost))]
    public class AntivirusQuarantineServiceHost : HostBaseService, IAntivirusQuarantineServiceHost
    {
        private readonly IAntivirusQuarantine _antivirusQuarantine;
        private readonly IAntivirusConfiguration _antivirusConfiguration;

        public AntivirusQuarantineServiceHost(IHostCommunicationService communicationService, IAntivirusQuarantine antivirusQuarantine, IAntivirusConfiguration antivirusConfiguration) : base(communicationService)
        {
            _antivirusQuarantine = antivirusQuarantine;
            _antivirusConfiguration = antivirusConfiguration;

            // Each handler passes the event arguments unchanged to SendEvent, keyed by the event's
            // name; without these subscriptions the results raised from the background tasks below
            // would go nowhere.
            ItemsReady += (sender, args) => SendEvent(nameof(ItemsReady), args);
            ItemsRestored += (sender, args) => SendEvent(nameof(ItemsRestored), args);
            ItemsDeleted += (sender, args) => SendEvent(nameof(ItemsDeleted), args);

            // Quarantine changes carry no details here: an empty DefaultArgs is sent under the
            // name ItemsChanged.
            _antivirusQuarantine.ItemsChanged += (sender, args) => SendEvent(nameof(ItemsChanged), new DefaultArgs());
        }

        protected override Type ClientServiceType => typeof(IAntivirusQuarantineServiceClient);

        public event EventHandler<QuarantineListArgs> ItemsReady;

        public event EventHandler<RestoreResultArgs> ItemsRestored;

        public event EventHandler<QuarantineDeleteResultArgs> ItemsDeleted;

        public event EventHandler<DefaultArgs> ItemsChanged;

        public  DefaultResponse GetQuarantineItems()
        {
            // Ok only means the listing was queued; the items come later through ItemsReady.
            Task.Run(() =>
            {
                var items = _antivirusQuarantine.GetQuarantineItems();
                ItemsReady?.Invoke(this, new QuarantineListArgs() { Items = items });
            });

            return new DefaultResponse { Response = EResponse.Ok };
        }

        public  DefaultResponse RestoreItems(QuarantineRestoreArgs args)
        {
            bool result = false;

            // A null or empty item list yields Error and starts no work; otherwise Ok is returned
            // before the restore runs, with the whitelist items passed along with the items to
            // restore.
            if (args.Items != null && args.Items.Count > 0)
            {
                result = true;

                Task.Run(() =>
                {
                    var restoreResult = _antivirusQuarantine.RestoreItems(args.Items, args.WhitelistItems);
                    ItemsRestored?.Invoke(this, restoreResult);
                });
            }

            return new DefaultResponse { Response = result ? EResponse.Ok : EResponse.Error };
        }

        public DefaultResponse DeleteItems(QuarantineItemListArgs args)
        {
            bool result = false;

            // Same rule as RestoreItems: null or empty Items gives Error, anything else gives Ok
            // before deletion, and the outcome is raised later through ItemsDeleted.
            if (args.Items != null && args.Items.Count > 0)
            {
                result = true;

                Task.Run(() =>
                {
                    var deleteResult = _antivirusQuarantine.DeleteItems(args.Items);
                    ItemsDeleted?.Invoke(this, deleteResult);
                });
            }

            return new DefaultResponse { Response = result ? EResponse.Ok : EResponse.Error };
        }

        public PasswordProtectedResponse IsPasswordProtected(PasswordProtectionAreaArgs args)
        {
            AntivirusPwdProtected area;

            // Maps the client's area onto the configuration's enum one to one, e.g.
            // ProtectionArea.QuarantineDelete becomes AntivirusPwdProtected.QuarantineDelete; any
            // other value falls back to the QuarantineRestore setting.
            switch (args.Area)
            {
                case ProtectionArea.QuarantineRestore:
                    area = AntivirusPwdProtected.QuarantineRestore;
                    break;
                case ProtectionArea.QuarantineDelete:
                    area = AntivirusPwdProtected.QuarantineDelete;
                    break;
                case ProtectionArea.QuarantineRescan:
                    area = AntivirusPwdProtected.QuarantineRescan;
                    break;
                default:
                    area = AntivirusPwdProtected.QuarantineRestore;
                    break;
            }

            var settings = _antivirusConfiguration.GetPasswordProtection(area);

            return new PasswordProtectedResponse()
            {
                IsPasswordProtected = settings.IsPwdProtected
            };
        }
    }
}
