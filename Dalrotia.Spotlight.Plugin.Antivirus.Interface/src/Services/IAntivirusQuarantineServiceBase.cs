/*
 * Contract for listing, restoring and deleting quarantined items. GetQuarantineItems, RestoreItems
 * and DeleteItems each return only a DefaultResponse. The list type QuarantineListArgs and the
 * restore and delete result types appear only on the ItemsReady, ItemsRestored and ItemsDeleted
 * events.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusQuarantineServiceBase
    {
        DefaultResponse GetQuarantineItems();

        DefaultResponse RestoreItems(QuarantineRestoreArgs args);

        DefaultResponse DeleteItems(QuarantineItemListArgs args);

        PasswordProtectedResponse IsPasswordProtected(PasswordProtectionAreaArgs args);

        event EventHandler<QuarantineListArgs> ItemsReady;

        event EventHandler<RestoreResultArgs> ItemsRestored;

        event EventHandler<QuarantineDeleteResultArgs> ItemsDeleted;

        event EventHandler<DefaultArgs> ItemsChanged;
    }
}
