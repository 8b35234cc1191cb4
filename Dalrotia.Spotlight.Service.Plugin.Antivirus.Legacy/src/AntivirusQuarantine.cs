/*
 * Wraps the antivirus /quarantine resource: a GET lists quarantined items, a PUT restores and a
 * DELETE removes them, each sent through the base class's DispatchRequestSync. Each method sets a
 * default result, handles the reply in a callback that may replace it, and then returns it. On an
 * OK reply, the callback deserializes the payload's "data" child into one of the ACP resource
 * types. An overload of ConvertAcpItems then maps that into the matching interface argument type.
 * A broker subscription on the same host and path turns engine notifications into ItemsChanged
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Newtonsoft.Json;
using Serilog;
using ResourceLocation = Dalrotia.Acp.ResourceLocation;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  /// <summary>
  /// Lists, restores and deletes quarantined files through antivirus /quarantine and raises
  /// ItemsChanged on engine notifications.
  /// </summary>
  public class AntivirusQuarantine : AntivirusAcpClientBase, IAntivirusQuarantine
  {
    /// <summary>
    /// Host and Path form the one resource location used both by the subscription and by all three
    /// requests.
    /// </summary>
    private const string Host = "antivirus";
    private const string Path = "/quarantine";
    private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusQuarantine>();

    public AntivirusQuarantine(IAcpMessageBroker acpMessageBroker) : base(acpMessageBroker)
    {
      // Subscribes in the constructor; every instance adds its own subscription and never removes
      // it.
      acpMessageBroker.CreateSubscription(new ResourceLocation { Host = Host, Path = Path }, notification =>
      {
        // Notification contents are ignored; subscribers must reload the list themselves.
        ItemsChanged?.Invoke(this, EventArgs.Empty);
      });
    }

    public event EventHandler<EventArgs> ItemsChanged;

    public List<Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem> GetQuarantineItems()
    {
      // The empty list is what callers get for any non-OK status; only an OK reply replaces it.
      var ret = new List<Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem>();
      var request = Request.Create("GET", Host, Path);

      DispatchRequestSync(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          // Items sit under the payload's "data" child; a parse error here propagates out of the
          // response callback.
          var acpItems = JsonConvert.DeserializeObject<List<QuarantineItem>>(response.PayloadData.Child("data"));
          // Each item goes through ConvertAcpItem, so an unparsable date or type throws from
          // inside this callback too.
          ret = ConvertAcpItems(acpItems);
        }
        else if (response.StatusCode == HttpStatusCode.NotFound)
        {
          // NotFound is logged as a warning and yields an empty list, like any other failure.
          _logger.Warning("No quarantine items from antivirus /quarantine");
        }
        else
        {
          // Unlike NotFound, other statuses are logged as errors with the status code, and the
          // empty list is still returned.
          _logger.Error("Cannot get quarantine items from {Host} {Path}: {StatusCode}", Host, Path, response.StatusCode);
        }
      });

      // ret is read after DispatchRequestSync returns, so the callback's assignment shows up only
      // if the callback ran before that return.
      return ret;
    }

    public Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.RestoreResultArgs RestoreItems(List<string> itemsToRestore, bool whitelistItems)
    {
      // Starts by counting every item as failed, so a non-OK reply reports the whole request
      // failed, e.g. 3 items give RestoreFailed 3.
      var ret = new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.RestoreResultArgs { RestoreFailed = itemsToRestore.Count };
      // A fresh GUID is used as the resource id on each request.
      var restoreQuarantineItemsRequest = Request.Create("PUT", Host, Path, new QuarnatineRestorePayload
      {
        Data = new QuarantineRestoreSelect
        {
          Id = Guid.NewGuid().ToString(),
          Attributes = new QuarantineRestoreAttributes
          {
            AddToExclusionList = whitelistItems,
            Include = itemsToRestore
          }
        }
      });
      // The PUT carries the ids to restore and the exclusion-list flag; the reply decides the
      // counts.
      DispatchRequestSync(restoreQuarantineItemsRequest, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var acpItems = JsonConvert.DeserializeObject<QuarantineRestoreResult>(response.PayloadData.Child("data"));
          // On OK the engine's counts replace the all-failed default, e.g. 3 requested may become
          // 2 restored to source and 1 failed.
          ret = ConvertAcpItems(acpItems);
        }
        else
        {
          // The status code is not logged here, and the default result with every item failed is
          // returned.
          _logger.Error("Cannot restore quarantine items antivirus /quarantine");
        }
      });

      return ret;
    }

    public Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineDeleteResultArgs DeleteItems(List<string> itemsToDelete)
    {
      // As with restore, all items count as failed until an OK reply replaces the result.
      var ret = new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineDeleteResultArgs { FailedToDelete = itemsToDelete.Count };
      // The DELETE payload has the same shape as the restore one but has no exclusion-list flag.
      var deleteQuarantineItemsRequest = Request.Create("DELETE", Host, Path, new QuarantineDeletePayload
      {
        Data = new QuarantineDeleteSelect
        {
          Id = Guid.NewGuid().ToString(),
          Attributes = new QuarantineDeleteAttributes
          {
            Include = itemsToDelete
          }
        }
      });
      DispatchRequestSync(deleteQuarantineItemsRequest, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var acpItems = JsonConvert.DeserializeObject<QuarantineDeleteResult>(response.PayloadData.Child("data"));
          // The engine's Deleted and FailedToDelete counts replace the default, so they need not
          // add up to the number of ids sent.
          ret = ConvertAcpItems(acpItems);
        }
        else
        {
          _logger.Error("Cannot delete quarantine items antivirus /quarantine");
        }
      });

      return ret;
    }

    /// <summary>
    /// The delete counts come from the result's Arguments member.
    /// </summary>
    private Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineDeleteResultArgs ConvertAcpItems(QuarantineDeleteResult deleteResult)
    {
      return new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineDeleteResultArgs
      {
        Deleted = deleteResult.Arguments.Deleted,
        FailedToDelete = deleteResult.Arguments.FailedToDelete
      };
    }

    /// <summary>
    /// Copies five fields; the names differ between the types, e.g. FailedToWhitelist becomes
    /// WhitelistFailed and FailedToRestore becomes RestoreFailed.
    /// </summary>
    private Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.RestoreResultArgs ConvertAcpItems(QuarantineRestoreResult restoreResult)
    {
      return new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.RestoreResultArgs
      {
        DefaultLocation = restoreResult.Attributes.DefaultLocationPath,
        RestoreFailed = restoreResult.Attributes.FailedToRestore,
        RestoredToDefault = restoreResult.Attributes.RestoredToDefault,
        RestoredToSource = restoreResult.Attributes.RestoredToSource,
        WhitelistFailed = restoreResult.Attributes.FailedToWhitelist
      };
    }

    private List<Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem> ConvertAcpItems(List<QuarantineItem> items)
    {
      // The order of items is kept; if deserialization produced a null list, Select throws
      // ArgumentNullException.
      return items.Select(ConvertAcpItem).ToList();
    }

    private Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem ConvertAcpItem(QuarantineItem item)
    {
      // Date is parsed by DateTime.Parse using the current culture and throws FormatException on
      // unreadable text. Type must match a QuarantineType member name in any letter case, and an
      // unknown name makes Enum.Parse throw ArgumentException.
      return new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineItem
      {
        Id = item.Id,
        InfectionName = item.Attributes.InfectionName,
        SourceFilePath = item.Attributes.SourceFilePath,
        Date = DateTime.Parse(item.Attributes.Date),
        QuarantineType = (Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineType) Enum.Parse(typeof(Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.QuarantineType), item.Attributes.Type, true),
        Clean = item.Attributes.Clean,
        Restored = item.Attributes.Restored
      };
    }
  }
}
