/*
 * Keeps a local message cache in step with the MTS client and the NCP REST client. Each tracked
 * sync first checks storage and cleans it if full. It then fetches messages changed since the
 * entity's last successful sync and sorts them into new, updated, unchanged and state-changed. It
 * asks for manifests, downloads and digest-checks any missing bridge or evaluator, and runs the
 * evaluator's syncMTSRecord for each modified message. Outcomes go back to the product through the
 * callback, and MessageUpdated tells listeners which message ids became new, updated or deleted.
 * Start must run before a corrupt-database event can trigger a full wipe and re-sync, and Stop
 * cancels the token shared by the REST calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Crypto;
using Dalrotia.Common.Guards;
using Dalrotia.Oxygen.Common;
using Dalrotia.Oxygen.MtsClient;
using Dalrotia.Oxygen.MtsClient.Model;
using Dalrotia.Oxygen.Ncp.Bridge.Api;
using Dalrotia.Oxygen.Ncp.Bridge.Api.Core;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Oxygen.Ncp.Evaluator;
using Dalrotia.Oxygen.Ncp.Rest;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Oxygen.StatReporter;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;
using NcpRestClient = Dalrotia.Oxygen.Ncp.Rest.NcpRestClient;

namespace Dalrotia.Oxygen.Ncp;

/// <summary>
/// NCP Data Manager is responsible for managing the NCP data process
/// </summary>
[ExportEx(typeof(INcpDataManager))]
internal class NcpDataManager : INcpDataManager {
    /// <summary>
    /// Sent as the content type of every message manifest request made during a sync.
    /// </summary>
    private static readonly string ContentType = "jws-zip";
    /// <summary>
    /// IsScriptMessage tests a record's MessageMode against this set using the default string
    /// comparer, so the match is exact and case-sensitive.
    /// </summary>
    private static readonly HashSet<string> ScriptMessageModes = new HashSet<string>(NcpEvaluatorNames.MessageModesForNcpScript);
    /// <summary>
    /// Detail text attached to every NcpException thrown in this class.
    /// </summary>
    private const string NoErrorDetails = "No specific details provided.";
    /// <summary>
    /// Created once in the constructor and cancelled by Stop; its token goes to the REST client
    /// calls only. Start does not replace it, so once Stop has run the token stays cancelled.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource;

    /// <summary>
    /// Maps an entity id to the MTS timestamp of its last successful sync, which becomes the
    /// "since" of the next request. A missing entry yields null, so the first sync of an entity
    /// asks without a lower bound. The map lives only in memory.
    /// </summary>
    private readonly IDictionary<string, DateTimeOffset?> _lastSuccessfulSyncs = new Dictionary<string, DateTimeOffset?>();

    /// <summary>
    /// Supplies the logger, endpoint id, NCP domain and the storage size limit used below.
    /// </summary>
    private readonly IOxygenConfiguration _config;

    /// <summary>
    /// Channel back to the product: product, license and account lookups, sync outcome reports,
    /// stat pings and experiment messages all go through SendCommand.
    /// </summary>
    private readonly INcpProductCallback _callback;

    /// <summary>
    /// Holds the message store, MC records, resources, bridges and evaluators, and reports total
    /// utilization for the storage check.
    /// </summary>
    private readonly INcpStorage _ncpStorage;

    private readonly IMtsClient _mtsClient;

    private readonly INcpRestClient _ncpRestClient;

    private readonly INcpEvaluator _evaluator;

    private readonly ICryptoFactory _cryptoFactory;

    private readonly IDataBase _db;

    /// <summary>
    /// Message Updated Event to notify and existing message has been updated or deleted
    /// </summary>
    public event EventHandler<MessageUpdatedEventArgs>? MessageUpdated;

    /// <summary>
    /// Read through the configuration on each use rather than cached in a field.
    /// </summary>
    private ILogger Logger => _config.Logger;

    /// <summary>
    /// NCP Data Manager Constructor
    /// </summary>
    /// <param name="config"></param>
    /// <param name="mtsClient"></param>
    /// <param name="ncpRestClient"></param>
    /// <param name="callback"></param>
    /// <param name="storage"></param>
    /// <param name="evaluator"></param>
    /// <param name="crypto"></param>
    /// <param name="db"></param>
    public NcpDataManager(IOxygenConfiguration config, IMtsClient mtsClient, INcpRestClient ncpRestClient,
        INcpProductCallback callback, INcpStorage storage, INcpEvaluator evaluator, ICryptoFactory crypto, IDataBase db) {
        _config = config;
        _callback = callback;
        _ncpStorage = storage;
        _mtsClient = mtsClient;
        _ncpRestClient = ncpRestClient;
        _evaluator = evaluator;
        _cryptoFactory = crypto;
        _db = db;
        // This single source serves the whole lifetime of the instance.
        _cancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Starting in NCP data manager
    /// </summary>
    public void Start() {
        Logger.Information("NCP Data Manager starting");
        // Without this subscription a corrupt-database event triggers no recovery; each call to
        // Start adds one more subscription.
        _db.CorruptDbDetectedEvent += OnCorruptDbDetected;
    }

    /// <summary>
    /// Stopping NCP data manager
    /// </summary>
    public void Stop() {
        Logger.Information("NCP Data Manager stopping");
        // Signals the token passed to telemetry queuing, retry flushing, manifest requests and
        // resource downloads; MTS and evaluator calls do not receive it.
        _cancellationTokenSource?.Cancel();
        // Removes the recovery handler added in Start.
        _db.CorruptDbDetectedEvent -= OnCorruptDbDetected;

        Logger.Information("NCP Data Manager stopped");
    }

    /// <summary>
    /// Gets the Messages
    /// </summary>
    /// <param name="entityId"></param>
    /// <param name="synchronizationRequestSource"></param>
    public async Task SynchronizeMessagesTrackedAsync(string entityId, SynchronizationRequestSource synchronizationRequestSource) {
        // Stays null only until the sync returns or throws; both paths assign it before the
        // finally block reads it.
        SynchronizationResult result = null;
        try {
            // When the entity has no entry, since stays null.
            _lastSuccessfulSyncs.TryGetValue(entityId, out var since);
            // A failed outcome such as StorageFailure or the first per-message failure comes back
            // as a result rather than an exception, and leaves the stored since unchanged so the
            // next sync re-requests the same window.
            result = await SynchronizeMessages(entityId, since);

            // Update since only if everything went fine
            if (result.IsSuccessful) {
                // The next sync of this entity asks only for what changed after this response.
                _lastSuccessfulSyncs[entityId] = result.TimeStamp;
            }
        }
        catch (Exception ex) {
            // Turns any thrown error into an Exception outcome with no timestamp and no campaign
            // ids for reporting, then rethrows so the caller still sees the original exception.
            result = new SynchronizationResult(MtsSyncOutcome.Exception, null, ex, Array.Empty<CampaignId>());
            throw;
        }
        finally {
            // Runs on success, failure and exception alike; TrackResult swallows its own errors,
            // so reporting cannot replace the sync's result or exception.
            TrackResult(result, synchronizationRequestSource);
        }
    }

    /// <summary>
    /// Download Message.
    /// </summary>
    /// <param name="downloadMessageArgs"></param>
    public async Task<bool> DownloadMessage(Commands.DownloadMessage downloadMessageArgs) {
        // Data is the FileStorage that is filled in, downloaded into and saved.
        if (downloadMessageArgs.Data == null) {
            throw new NcpException("Download Message args is null", NoErrorDetails);
        }

        // Password is split on '_' into a campaign id and a version, e.g. "abc_7" gives campaign
        // "abc" and version 7. A null Password leaves both null, which the version check below
        // rejects.
        var passwordValues = downloadMessageArgs.Password?.Split('_');
        var ncpCampaignId = passwordValues?[0];
        var versionStr = passwordValues?[1];

        if (string.IsNullOrEmpty(versionStr)) {
            throw new NcpException("version is null or empty", NoErrorDetails);
        }

        // Convert.ToInt32 throws a FormatException when the version text is not a number.
        downloadMessageArgs.Data.Version = Convert.ToInt32(versionStr);

        if (string.IsNullOrEmpty(downloadMessageArgs.Salt)) {
            throw new NcpException("salt is null or empty", NoErrorDetails);
        }

        // Salt holds Unix time in milliseconds, which becomes the content date; "0" gives the Unix
        // epoch.
        downloadMessageArgs.Data.ContentDate = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(downloadMessageArgs.Salt));

        // Downloads from Data.Uri, checks status, length and SHA-256 digest, then stores the
        // resource; any failed check throws before anything is stored.
        await SaveResource(downloadMessageArgs.Data);
        // Reads the resource back by campaign id, name and version to confirm the save. A null
        // ResourceStorage also yields null here and so throws.
        var resource = _ncpStorage.ResourceStorage?.GetResource(ncpCampaignId, downloadMessageArgs.Data.Name, downloadMessageArgs.Data.Version);
        if (resource == null) {
            throw new NcpException("Resource is null when trying to fetch from DB", NoErrorDetails);
        }

        // Every failure throws, so true is the only value ever returned.
        return true;
    }

    /// <summary>
    /// Updating a message state
    /// </summary>
    /// <param name="updateArgs"></param>
    public async Task UpdateMessage(Commands.UpdateMessage updateArgs) {
        // All four fields are required before MTS is contacted; SpocBump is passed on without a
        // check.
        if (updateArgs.NcpMessageId == null) {
            throw new NcpException("NcpMessageId is null", NoErrorDetails);
        }

        if (updateArgs.EntityId == null) {
            throw new NcpException("EntityId is null", NoErrorDetails);
        }

        if (updateArgs.MessageState == null) {
            throw new NcpException("MessageState is null", NoErrorDetails);
        }

        if (updateArgs.InboxType == null) {
            throw new NcpException("InboxType is null", NoErrorDetails);
        }

        // The MTS update must finish without throwing before listeners are told; a failure
        // propagates and no event fires.
        await _mtsClient
            .UpdateStateAsync(updateArgs.NcpMessageId, updateArgs.EntityId, updateArgs.MessageState, updateArgs.SpocBump)
            .ConfigureAwait(true);

        // Reports the single id as Updated whatever state was sent to MTS.
        MessageUpdated?.Invoke(this, new MessageUpdatedEventArgs {
            Messages = { (updateArgs.NcpMessageId, MessageUpdatedEventArgs.MessageState.Updated) }
        });
    }

    /// <summary>
    /// Updating a local MC record state
    /// </summary>
    /// <param name="args"></param>
    /// <returns>True when the state has been updated successfully for the requested message entry, otherwise false</returns>
    public bool UpdateLocalMessageState(UpdateLocalStateMessage args) {
        // Argument checks run before any storage access.
        args.NotNull(nameof(args));
        args.NcpMessageId.NotNullOrEmpty(nameof(args.NcpMessageId));
        args.State.NotNullOrEmpty(nameof(args.State));

        Logger.Debug("Updating message {MessageId} to State {State}", args.NcpMessageId, args.State);
        var db = _ncpStorage.MCRecord;
        // Only the local record changes: MTS is not contacted and no MessageUpdated event is
        // raised. A missing record gives false rather than an exception.
        var mcRecord = db.GetMCRecord(args.NcpMessageId);
        if (mcRecord == null) {
            Logger.Information("UpdateLocalMessageState: {MessageId} not found", args.NcpMessageId);
            return false;
        }

        mcRecord.MessageState = args.State;
        db.SaveMCRecord(mcRecord);
        return true;
    }

    /// <summary>
    /// Calling NCP server
    /// </summary>
    /// <param name="args"></param>
    public async Task CallNcpServer(NcpServerCallMessage args) {
        args.NotNull(nameof(args));
        args.TelemetryMessage.NotNull(nameof(args.TelemetryMessage));

        // The message's ToString text is handed to the REST client's telemetry queue under the
        // shared token, so it is not sent inline by this call.
        await _ncpRestClient.QueueTelemetry(args.TelemetryMessage.ToString()!, _cancellationTokenSource.Token);
    }

    /// <summary>
    /// Performs an NCP Server Call requested via the Product API script bridge.
    /// </summary>
    /// <param name="args">The parameters provided by the script to perform the NCP Server Call.</param>
    /// <returns>The response that it was received from the specified NCP endpoint.</returns>
    public async Task<PerformNcpServerCallResponse> CallNcpServerForResult(PerformNcpServerCallMessage args) {
        args.NotNull(nameof(args));

        // Passes the script's request straight to the REST client and returns its response
        // unchanged.
        return await _ncpRestClient.PerformServerCall(args);
    }

    /// <summary>
    /// Captures a specific event out of the product and sends it immediately to server.
    /// The event must be defined in the campaign as "AllowedProductEvents".
    /// </summary>
    /// <param name="args">Contains the data to be captured, event name (required), source, optional payload, optional inbox id. </param>
    /// <returns>The response from the server</returns>
    public async Task<ProductEventResponse> CaptureProductEvent(CaptureProductEventCommand args) {
        args.NotNull(nameof(args));
        args.EventName.NotNull(nameof(args.EventName));

        // ProductSerialNumber falls back to the endpoint id when OptionalInboxId is null or empty.
        // ProductId comes from a license lookup through the callback and may be null.
        var req = new ProductEventRequest {
            EventName = args.EventName,
            Source = args.Source,
            Payload = args.OptionalPayload,
            EndpointId = _config.EndpointId,
            ProductId = GetLicenseInfo()?.ProductId,
            ProductSerialNumber = string.IsNullOrEmpty(args.OptionalInboxId) ? _config.EndpointId : args.OptionalInboxId
        };
        // A payload is created when the caller gave none, so the two keys below can always be
        // written; they overwrite any same-named keys the caller supplied.
        req.Payload ??= new JObject();

        req.Payload["event_name"] = args.EventName;
        // The "O" format gives a round-trip ISO 8601 UTC timestamp of when this request was built.
        req.Payload["internal_cpe_sent_timestamp"] = DateTime.UtcNow.ToString("O");

        return await _ncpRestClient.CaptureProductEvent(req);
    }

    /// <summary>
    /// Flushes the server retry cache by resending all the requests that were unsuccessful earlier.  If server is not
    /// available, original ordering will be maintained for these requests, and retry wait times applied to the whole batch.
    /// Call periodically to resend failed server calls.
    /// </summary>
    public async Task FlushServerRetries() {
        // Hands the retry flush to the REST client under the shared token, so Stop can cut it
        // short.
        await _ncpRestClient.FlushRetryCache(_cancellationTokenSource.Token);
    }

    /// <summary>
    /// Checks the NCP message storage
    /// </summary>
    /// <returns>True if NCP Message cache has not reached the limit</returns>
    public async Task<bool> CheckStorage() {
        // The setting is stored as a long and multiplied in long; e.g. 100 MB gives 104857600 bytes.
        long maxMegabytesSize = _config.GetConfig<long>(OxygenConfigNames.MaxStorageSizeMB, OxygenConfigDefaults.MaxStorageSizeMB) * 1024 * 1024;
        // The limit is strict: usage equal to it counts as full. With a 100 MB setting, a usage of
        // 104857600 bytes returns false.
        var totalUsagePayLoad = await _ncpStorage.CalculateUtilizationAsync();

        Logger.Information("NCP Storage Size {Used}, Max = {Max}", totalUsagePayLoad, maxMegabytesSize);
        if (totalUsagePayLoad < maxMegabytesSize) {
            return true;
        }

        Logger.Warning("No storage space left, {Used}", totalUsagePayLoad);
        return false;
    }

    /// <summary>
    /// Free up disk space using cleanup method
    /// </summary>
    /// <param name="cleanupMethod">Method of cleanup to use.</param>
    public async Task CleanupStorage(CleanupMethod cleanupMethod) {
        // Each flag is tested on its own and the steps run in this order, so a combined value
        // purges expired records, then duplicates, then orphaned files, and only then wipes
        // everything. A value with no flags does nothing.
        if (cleanupMethod.HasFlag(CleanupMethod.PurgeExpired)) {
            Logger.Information("CleanupStorage: purging expired records");
            // Runs synchronously, and raises MessageUpdated with Deleted entries when it removes
            // anything.
            PurgeExpiredMessages();
        }

        if (cleanupMethod.HasFlag(CleanupMethod.PurgeDuplicates)) {
            Logger.Information("CleanupStorage: Cleaning up duplicated records");
            PurgeDuplicateMessages();
        }

        if (cleanupMethod.HasFlag(CleanupMethod.CleanOrphanedFiles)) {
            Logger.Information("CleanupStorage: Cleaning up orphaned files");
            await _ncpStorage.CleanupOrphanedFilesAsync();
        }

        if (cleanupMethod.HasFlag(CleanupMethod.DeleteAllMessages)) {
            Logger.Information("Deleting entire message cache");
            await _ncpStorage.CleanupAllFilesAsync();
        }
    }

    /// <summary>
    /// Execute message script ( in sandbox environment )
    /// </summary>
    /// <param name="args"></param>
    public async Task<Status> ExecuteScriptAsync(ExecuteScriptMessage args) {
        Logger.Debug("Execute script {@ExecuteScriptMessage}", args);
        // Always runs the script named "message_script.js" for the given message id. A failure
        // propagates as an exception, so the returned value is always Success.
        await _evaluator.ExecuteScriptAsync("message_script.js", args.NcpMessageId);
        return Status.Success;
    }

    /// <summary>
    /// Execute the mc record for the given message
    /// </summary>
    /// <param name="messageId"></param>
    /// <returns>Task</returns>
    public async Task ExecuteMCRecordAsync(string messageId) {
        // A missing record returns silently; a non-script record only logs a warning.
        var mcRecord = _ncpStorage.MCRecord.GetMCRecord(messageId);
        if (mcRecord == null) {
            return;
        }

        if (!IsScriptMessage(messageId, mcRecord)) {
            Logger.Warning("Cannot execute MC record in service for non-script message {MessageId}", messageId);
            return;
        }

        Logger.Debug("Calling ExecuteMCRecord({MessageId}) for script based message in the service", messageId);
        // Uses the evaluator name and version stored on the record, calls its executeMCRecord
        // function with the message id as the only argument, and passes the id again as the final
        // parameter.
        await _evaluator.ExecuteAsync(mcRecord.MessageEvaluatorName, mcRecord.MessageEvaluatorVersion, "executeMCRecord", new[] { messageId }, messageId);
    }

    /// <summary>
    /// Determines if the mc record is a script message 
    /// </summary>
    /// <param name="messageId"></param>
    /// <returns>True is script message.  False if not a mc record or not a script message</returns>
    public bool IsScriptMessage(string messageId) {
        // Combines the record lookup with the mode test; an id with no record counts as not a
        // script message.
        var mcRecord = _ncpStorage.MCRecord.GetMCRecord(messageId);
        return mcRecord != null && IsScriptMessage(messageId, mcRecord);
    }

    /// <summary>
    /// Supplies an expiry filter to PurgeMessages and sends the experiment-disable notice for each
    /// expired script message before it is deleted.
    /// </summary>
    private void PurgeExpiredMessages() {
        PurgeMessages(messagesRecords => {
            // Captured once per purge. ToUnixTimeMilliseconds does not depend on the local offset,
            // and a record expires when its timestamp is at or before this moment.
            var rightNow = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            var expiredMessages = messagesRecords
                .Where(record => {
                    // Zero marks an unset expiry; such records are never chosen by this filter.
                    if (record.MessageExpirationTimeStamp == 0L) {
                        Logger.Warning("MCRecordData.MessageExpirationTimeStamp in collection not set, will never get purged...");
                        return false;
                    }

                    return record.MessageExpirationTimeStamp <= rightNow;
                })
                .ToList();

            // When nothing has expired, the block below only logs diagnostics and the empty list
            // makes PurgeMessages return without deleting or raising an event.
            if (expiredMessages.Count == 0) {
                Logger.Debug("Zero evaluator expiration records to consider for expiration handling");
                Logger.Debug("Local time: {NowUnixTimeStamp}", rightNow);

                // Logs the ten campaigns with the most records, largest first.
                var messagesWithSameCampaignId = messagesRecords
                    .GroupBy(r => r.MessageCampaignId)
                    .OrderByDescending(r => r.Count())
                    .Take(10);

                foreach (var campaign in messagesWithSameCampaignId) {
                    Logger.Debug("{MessageCount} messages with campaign id {CampaignId}", campaign.Count(), campaign.Key);

                    var variants = campaign
                        .GroupBy(c => c.MessageVariant)
                        .OrderByDescending(c => c.Count())
                        .ToList();

                    // Lists up to ten variants per campaign with their counts, e.g. "v1 (3),v2
                    // (1)".
                    Logger.Debug("Variants with campaign id {CampaignId}: {VariantDetails}", campaign.Key, string.Join(",", variants.Take(10).Select(v => $"{v.Key} ({v.Count()})")));
                }
            }

            return expiredMessages;
        }, NotifyIfScriptMessageExpired);
    }

    private void PurgeDuplicateMessages() {
        // Groups by campaign, variant and content id, keeps the first record of each group in the
        // order FindMCRecordList returned them, and purges the rest. Three records sharing a key
        // lose two. No pre-purge action is given, so no experiment notice is sent.
        PurgeMessages(records => records
            .GroupBy(r => new { r.MessageCampaignId, r.MessageVariant, r.MessageContentId })
            .Where(g => g.Count() > 1)
            .SelectMany(g => g.Skip(1))
            .ToList());
    }

    private async Task<SynchronizationResult> SynchronizeMessages(string entityId, DateTimeOffset? since) {
        // Cleanup storage to ensure resources are freed up before we sync the messages.
        // If cleanup cannot free up sufficient space either we should fail "fast" and not even bother syncing messages as the resources will not have enough storage to be fully provisioned.
        // Otherwise if we have enough free storage for the currently downloaded messages then we should continue with the syncing.
        if (!await CheckAndCleanupStorage(CleanupMethod.PurgeExpired | CleanupMethod.CleanOrphanedFiles | CleanupMethod.PurgeDuplicates)) {
            Logger.Error("CheckAndCleanupStorage = false");
            // The result carries no timestamp or campaign ids and is returned rather than thrown,
            // so the caller keeps its previous since.
            return new SynchronizationResult(MtsSyncOutcome.StorageFailure, null, null, Array.Empty<CampaignId>());
        }

        // get messages
        var mtsResponse = await _mtsClient.GetMessagesAsync(entityId, since).ConfigureAwait(true);

        // Success and NoNewMessage are the only codes accepted; any other code throws, which the
        // tracked wrapper reports as an Exception outcome.
        if (mtsResponse.ResponseCode is not (MtsResponseCode.Success or MtsResponseCode.NoNewMessage)) {
            Logger.Error("MTS ResponseCode is Not success {ResponseCode}", mtsResponse.ResponseCode);
            throw new NcpException($"MTS ResponseCode is Not success {mtsResponse.ResponseCode}", NoErrorDetails);
        }

        // This timestamp becomes the next since for the entity when the sync succeeds.
        var mtsResponseTimeStamp = mtsResponse.TimeStamp;

        // Nothing is saved or compared when MTS reports zero messages.
        if (mtsResponse.MessageCount == 0) {
            Logger.Debug("No message available from MTS");
            return new SynchronizationResult(MtsSyncOutcome.NoNewMessages, mtsResponseTimeStamp, null, Array.Empty<CampaignId>());
        }

        var updateEventArgs = new MessageUpdatedEventArgs();
        // Product and license are each fetched once per sync for the manifest request.
        // ProcessMtsResponseAsync compares incoming messages with the stored ones, so the store is
        // only overwritten after it, as the next steps do.
        var productInfo = GetProductInfo();
        var licenseInfo = GetLicenseInfo();

        (var messageMetadatas, var modifiedMessageList, var recordSyncResults) = await ProcessMtsResponseAsync(mtsResponse.MessageList?.Messages, updateEventArgs).ConfigureAwait(true);

        // save to database
        _ncpStorage.MessageStore.SaveMessages(mtsResponse.MessageList);

        // An empty metadata list means no message was new or had a changed version; state-only
        // changes may still have filled the event arguments.
        if (messageMetadatas.Length == 0) {
            Logger.Information("Nothing new to sync, inbound MTS messages was {Count}", mtsResponse.MessageCount);
            if (updateEventArgs.Messages.Count > 0) {
                Logger.Debug("Nothing to sync, but MTS Records were updated. Firing Message Update Event with args {@MessageUpdatedEventArgs}", updateEventArgs);
                MessageUpdated?.Invoke(this, updateEventArgs);
                // Messages join the metadata and modified lists together, so on this path the
                // modified list is empty and so is the campaign id array.
                return new SynchronizationResult(MtsSyncOutcome.MtsRecordsUpdated, mtsResponseTimeStamp, null, GetAllCampaignIds(modifiedMessageList));
            }

            return new SynchronizationResult(MtsSyncOutcome.NothingNewToSync, mtsResponseTimeStamp, null, GetAllCampaignIds(modifiedMessageList));
        }

        // request message manifest
        var (networkStatus, msgManifests) = await _ncpRestClient
            .GetMessageManifestAsync(new Uri(GetRequestUri()), GetMessageProductData(productInfo, licenseInfo),
                messageMetadatas, ContentType, productInfo?.Culture?.Name, _cancellationTokenSource.Token)
            .ConfigureAwait(true);

        // A network failure or non-zero request status throws here. By then the messages are
        // already saved to the store, but no bridge, evaluator or event work has run.
        if (!networkStatus) {
            Logger.Error("NCP networkStatus is Not true");
            throw new NcpException("NCP networkStatus is Not true", NoErrorDetails);
        }

        // Status 0 is the only accepted value.
        if (msgManifests.RequestStatus.Status != 0) {
            Logger.Error("NCP Response RequestStatus is Not success : {RequestStatus}", msgManifests.RequestStatus.Status);
            throw new NcpException($"NCP Response RequestStatus is Not success : {msgManifests.RequestStatus.Status}", NoErrorDetails);
        }

        // Capture and track all SynchronizationResult created below which should be considered and logged separately. Example scenario: NonCompatibleBridge.
        var messageSyncOutcomes = new List<SynchronizationResult>();

        // capture and track the campaign ids for any sync errors encountered while syncing MTSRecords
        messageSyncOutcomes.AddRange(recordSyncResults.Select(r => ToSynchronizationResult(r, mtsResponseTimeStamp)));

        // Each manifest either records NoBridgeFound or ensures its bridge and evaluator are
        // stored locally. A download that fails any check throws and aborts the whole sync.
        foreach (var messageManifest in msgManifests.MessageManifestList) {
            var bridgeReference = messageManifest.MessageHandler?.BridgeReference;
            if (bridgeReference == null) {
                messageSyncOutcomes.Add(new SynchronizationResult(MtsSyncOutcome.NoBridgeFound, null, null, GetCampaignIds(messageManifest.MessageMtsId, modifiedMessageList)));
                Logger.Warning("Message {Id} - null bridge reference.  Cannot process", messageManifest.MessageMtsId);
            }
            else {
                // The comparison with false means a null BridgeStorage gives null, not false, so
                // no download is attempted; only an explicit "not present" triggers one.
                if (_ncpStorage.BridgeStorage?.IsCompatibleBridgePresent(bridgeReference.Version!.Value) == false) {
                    await SaveBridge(bridgeReference);
                }

                var evaluatorReference = messageManifest.MessageHandler?.EvaluatorReference;

                if (evaluatorReference != null) {
                    // Same pattern: the evaluator is downloaded only when storage exists and
                    // reports that name and version missing.
                    if (_ncpStorage.EvaluatorStorage?.Exists(evaluatorReference.EvaluatorName, evaluatorReference.Version!.Value) == false) {
                        await SaveEvaluator(evaluatorReference);
                    }
                }
                else {
                    // The outcome carries the campaign ids of modified messages whose id matches
                    // this manifest's MTS id.
                    messageSyncOutcomes.Add(new SynchronizationResult(MtsSyncOutcome.NoEvaluatorFound, null, null, GetCampaignIds(messageManifest.MessageMtsId, modifiedMessageList)));
                    Logger.Warning("Message {Id} - null evaluator reference", messageManifest.MessageMtsId);
                }
            }
        }

        // Each new or updated message is passed to its evaluator together with the text of the
        // whole manifest response.
        foreach (var message in modifiedMessageList) {
            var mcRecordValues = new[] {
                message.ToString(),
                msgManifests.ToString()
            };

            // A message without a _cid value is skipped with a NoCampaignIdFound outcome that
            // names no campaigns.
            var campaignId = message.GetMetadataValue("_cid");
            if (string.IsNullOrEmpty(campaignId)) {
                messageSyncOutcomes.Add(new SynchronizationResult(MtsSyncOutcome.NoCampaignIdFound, null, null, Array.Empty<CampaignId>()));
                Logger.Warning("campaignId is empty");
                continue;
            }

            var evaluatorName = string.Empty;
            int? evaluatorVersion = null;
            Logger.Debug("Searching for evaluator for MTS message {MessageId} campaign {CampaignId}", message.MessageId, campaignId);
            // Linear search for the manifest whose MTS id equals this message's id; the first
            // match wins.
            foreach (var messageManifest in msgManifests.MessageManifestList) {
                Logger.Debug("NCP Manifest MessageId {MessageId} MtsMessageId {MtsMessageId}", messageManifest.MessageId, messageManifest.MessageMtsId);
                if (messageManifest.MessageMtsId != message.MessageId) {
                    continue;
                }

                evaluatorName = messageManifest.MessageHandler?.EvaluatorReference?.EvaluatorName;
                evaluatorVersion = messageManifest.MessageHandler?.EvaluatorReference?.Version;
                break;
            }

            // A missing manifest, evaluator reference, name or version all end here as
            // CannotFindEvaluator.
            if (string.IsNullOrEmpty(evaluatorName) || !evaluatorVersion.HasValue) {
                messageSyncOutcomes.Add(new SynchronizationResult(MtsSyncOutcome.CannotFindEvaluator, null, null, new CampaignId(campaignId)));
                Logger.Warning("Cannot run evaluator for message {Id}", message.MessageId);
                continue;
            }

            // The result is compared as an integer with the SUCCESS return code. A failure is
            // recorded, a stat ping is sent, and the loop moves on to the next message.
            var result = await _evaluator.ExecuteAsync(evaluatorName, evaluatorVersion.Value, "syncMTSRecord", mcRecordValues, message.MessageId);
            if (Convert.ToInt32(result) != Convert.ToInt32(NcpEvaluatorReturnCodes.SUCCESS)) {
                var syncErrorMessage = $"syncMTSRecord does not success : {result}";
                messageSyncOutcomes.Add(new SynchronizationResult(MtsSyncOutcome.EvaluatorFailure, null, new Exception(syncErrorMessage), new CampaignId(campaignId)));
                Logger.Error("{SyncMTSRecord} did not succeed. Results: {Results}", "syncMTSRecord", result);
                SendStatsPingTelemetry(message.MessageId, "FAILED_SYNC_MTSRECORD", syncErrorMessage);
            }
        }

        Logger.Debug("Firing Message Update Event with args {@MessageUpdatedEventArgs}", updateEventArgs);

        // Fires once with every change collected during this sync, even when some outcomes below
        // are failures.
        MessageUpdated?.Invoke(this, updateEventArgs);        

        // return the first failed result
        var firstFailedResult = messageSyncOutcomes.FirstOrDefault(o => !o.IsSuccessful);
        // Failures are found in the order they were added: state-sync results first, then manifest
        // problems, then per-message evaluator problems.
        if (firstFailedResult is not null) {
            return firstFailedResult;
        }

        // Any message with an empty _cid would already have produced a failure returned above, so
        // every campaign id here comes from a non-empty value.
        return new SynchronizationResult(MtsSyncOutcome.Success, mtsResponseTimeStamp, null, modifiedMessageList.Select(m => new CampaignId(m.GetMetadataValue("_cid"))).ToArray());
    }

    private static SynchronizationResult ToSynchronizationResult(MtsRecordSyncResult messageSyncResult, DateTimeOffset? timeStamp) {
        // Only Success and Exception are mapped; any other record outcome becomes
        // default(MtsSyncOutcome), the enum's zero value. The result never carries campaign ids.
        var mtsRecordOutcomeToSyncCheckOutcome = new Dictionary<MtsRecordSyncOutcome, MtsSyncOutcome> { { MtsRecordSyncOutcome.Success, MtsSyncOutcome.Success }, { MtsRecordSyncOutcome.Exception, MtsSyncOutcome.Exception } };
        return new SynchronizationResult(mtsRecordOutcomeToSyncCheckOutcome.TryGetValue(messageSyncResult.Outcome, out var outcome) ? outcome : default(MtsSyncOutcome), timeStamp, messageSyncResult.Exception, Array.Empty<CampaignId>());
    }

    private static CampaignId[] GetCampaignIds(string messageId, IEnumerable<Message> messageList) {
        // Narrows the list to messages with the given id before collecting their campaign ids.
        return GetAllCampaignIds(messageList.Where(m => m.MessageId == messageId));
    }

    private static CampaignId[] GetAllCampaignIds(IEnumerable<Message> messageList) {
        // Blank or whitespace _cid values are dropped rather than turned into CampaignId values.
        return messageList.Select(m => m.GetMetadataValue("_cid")).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => new CampaignId(c)).ToArray();
    }

    private void TrackResult(SynchronizationResult? syncResult, SynchronizationRequestSource requestSource) {
        try
        {
            // Send errors are logged and swallowed so that a reporting failure never escapes the
            // finally block that calls this.
            if (syncResult is null) return;

            _callback.SendCommand<Nil>(new MtsSyncOutcomeMessage { Outcome = syncResult.Outcome, CampaignIds = syncResult.CampaignIds, Exception = syncResult.Exception, Source = requestSource, IsSuccessful = syncResult.IsSuccessful });
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to track the synchronization result {@SynchronizationResult}", syncResult);
        }
    }

    private bool IsScriptMessage(string messageId, MCRecordData record) {
        // An empty or null mode counts as not a script message without consulting the set.
        if (string.IsNullOrEmpty(record.MessageMode)) {
            Logger.Debug("Campaign mode for {MessageId} empty, not script message", messageId);
            return false;
        }

        if (ScriptMessageModes.Contains(record.MessageMode!)) {
            Logger.Debug("Campaign mode {Mode} is a script message for id {MessageId}", record.MessageMode, messageId);
            return true;
        }

        Logger.Debug("Campaign mode {Mode} is NOT a script message for id {MessageId}", record.MessageMode, messageId);
        return false;
    }

    // match by evaluator duet (Evaluator = name, Version)
    private bool HasEvaluatorReference(List<MCRecordData> mcRecords, string evaluatorName, int evaluatorVersion) {
        // A record counts only when both the evaluator name and the version match exactly.
        return mcRecords.FirstOrDefault(x => x.MessageEvaluatorName == evaluatorName && x.MessageEvaluatorVersion == evaluatorVersion) != null;
    }

    private Product? GetProductInfo() {
        // Each of these lookups sends one command through the callback and returns its Payload, or
        // null when the callback returns null.
        var info = _callback.SendCommand<Product>(new ProductMessage())?.Payload;
        return info;
    }

    private License? GetLicenseInfo() {
        var info = _callback.SendCommand<License>(new LicenseMessage())?.Payload;
        return info;
    }

    private Account? GetAccountInfo() {
        var info = _callback.SendCommand<Account>(new AccountMessage())?.Payload;
        return info;
    }

    /// <summary>
    /// The domain is joined without a separator, so it must end in '/' to give
    /// "&lt;domain&gt;messages/messagemanifest".
    /// </summary>
    private string GetRequestUri() => $"{_config.NcpDomain}messages/messagemanifest";

    private NcpRestClient.MessageProductData GetMessageProductData(Product? product, License? license) {
        // The endpoint id fills the machine, serial and SERS fields alike; only the product id
        // comes from the license.
        var messageProductData = new NcpRestClient.MessageProductData {
            MachineID = _config.EndpointId,
            ProductSerialNumber = _config.EndpointId,
            SersID = _config.EndpointId,
            ProductID = license?.ProductId
        };

        // Applies a fixed product id when the license is missing or has no product id.
        if (string.IsNullOrEmpty(messageProductData.ProductID)) {
            Logger.Warning("Defaulting product id to 'dalrotia free security' because its empty");
            messageProductData.ProductID = "sptl1";
        }

        return messageProductData;
    }

    /// <summary>
    /// Returns the metadata strings sent with the manifest request, the new or version-changed
    /// messages, and the results of state-only syncs.
    /// </summary>
    private async Task<(string[] messageMetadatas, List<Message> modifiedMessageList, List<MtsRecordSyncResult> recordSyncResults)> ProcessMtsResponseAsync(List<Message>? messages, MessageUpdatedEventArgs eventArgs) {
        messages.NotNull(nameof(messages));
        eventArgs.NotNull(nameof(eventArgs));

        var messageMetadatas = new List<string>();
        var modifiedMessageList = new List<Message>();
        var recordSyncResults = new List<MtsRecordSyncResult>();
        var messageStore = _ncpStorage.MessageStore;

        foreach (var message in messages) {
            // For a stored message, a state change takes priority over the version comparison.
            if (messageStore.Exists(message.MessageId)) {
                var existing = messageStore.GetMessage(message.MessageId);

                var existingVersion = existing.GetMetadataValue("_v");
                var newVersion = message.GetMetadataValue("_v");

                var stateChange = CheckStateChange(message, existing);
                if (stateChange != null) {
                    Logger.Debug("Message State Change: {MtsMessageId} is {State}", message.MessageId, stateChange.ToString());
                    eventArgs.Messages.Add((message.MessageId, stateChange.Value));

                    // always sync MTS Record if message state changes
                    recordSyncResults.Add(await SyncMtsRecordState(message));
                    // A message whose state changed is synced through its stored evaluator and
                    // left out of the manifest request and the modified list, even if its _v
                    // changed as well.
                    continue;
                }

                // Equal, non-null _v values mean unchanged. When both versions are null the
                // message is treated as updated.
                if (existingVersion == newVersion && existingVersion != null) {
                    Logger.Debug("Message {MtsMessageId} exists, and _v matches {Version}, not syncing", message.MessageId, newVersion);
                    continue; // nothing updated to sync, message not added to collections below
                }

                Logger.Debug("Message {Id} is updated, old version {Old} new version {New}", message.MessageId, existingVersion, newVersion);
                eventArgs.Messages.Add((message.MessageId, MessageUpdatedEventArgs.MessageState.Updated));
                modifiedMessageList.Add(message);
            }
            else {
                Logger.Debug("Message {Id} is NEW", message.MessageId);
                eventArgs.Messages.Add((message.MessageId, MessageUpdatedEventArgs.MessageState.New));
                modifiedMessageList.Add(message);
            }

            Logger.Debug("Including message {MtsMessageId} in NCP server call", message.MessageId);
            // Builds colon-separated key=value pairs, e.g. "mtsid=42:_v=3:_cid=abc"; with no
            // metadata, trimming turns "mtsid=42:" into "mtsid=42".
            var messageMetadata = $"mtsid={message.MessageId}:";
            foreach (var metadata in message.Metadata) {
                messageMetadata += $"{metadata.Key}={metadata.Value}:";
            }

            messageMetadata = messageMetadata.TrimEnd(':');
            messageMetadatas.Add(messageMetadata);
        }

        return (messageMetadatas.ToArray(), modifiedMessageList, recordSyncResults);
    }

    private MessageUpdatedEventArgs.MessageState? CheckStateChange(Message? newRecord, Message? existingRecord) {
        // Null messages or states count as empty, and the comparison ignores case, so "Read" and
        // "read" mean no change.
        var newState = newRecord?.State ?? string.Empty;
        var existingState = existingRecord?.State ?? string.Empty;

        if (newState.Equals(existingState, StringComparison.OrdinalIgnoreCase)) {
            Logger.Verbose("Message {MessageId} no state change {State}", newRecord?.MessageId, newState);
            return null;
        }

        // A new state of "deleted" in any case gives Deleted; any other difference, e.g. "unread"
        // to "read", gives Updated.
        if (newState.Equals("deleted", StringComparison.OrdinalIgnoreCase)) {
            Logger.Verbose("Message {MessageId} deleted", newRecord?.MessageId);
            return MessageUpdatedEventArgs.MessageState.Deleted;
        }

        Logger.Verbose("Message {MessageId} updated, old state {ExistingState} new state {NewState}", newRecord?.MessageId, existingState, newState);
        return MessageUpdatedEventArgs.MessageState.Updated;
    }

    private async Task<MtsRecordSyncResult> SyncMtsRecordState(Message? message) {
        try {
            // Every failure path, including thrown exceptions, becomes an Exception result, so the
            // sync loop calling this never sees an exception from it.
            if (message == null || string.IsNullOrEmpty(message.MessageId)) {
                Logger.Error("message or message id empty in SyncMtsRecordState");
                return new MtsRecordSyncResult(MtsRecordSyncOutcome.Exception, new Exception("message or message id empty in SyncMtsRecordState"));
            }

            var mcRecord = _ncpStorage.MCRecord?.GetMCRecord(message.MessageId);
            if (mcRecord == null) {
                Logger.Error("MC Record empty for {MessageId}", message.MessageId);
                return new MtsRecordSyncResult(MtsRecordSyncOutcome.Exception, new Exception("MC Record empty for " + message.MessageId));
            }

            var parameters = new[] {
                message.ToString()
            };

            // Runs syncMTSRecordState from the evaluator stored on the local record, not the one
            // in any manifest, with the message text as the only argument.
            var result = await _evaluator.ExecuteAsync(mcRecord.MessageEvaluatorName, mcRecord.MessageEvaluatorVersion, "syncMTSRecordState", parameters, message.MessageId);
            if (Convert.ToInt32(result) != Convert.ToInt32(NcpEvaluatorReturnCodes.SUCCESS)) {
                Logger.Error("SyncMTSRecordState did not succeed. Results: {Results}", result);
                SendStatsPingTelemetry(message.MessageId, "FAILED_SYNC_MTSRECORD_STATE", $"syncMTSRecordState failed : {result}");
                return new MtsRecordSyncResult(MtsRecordSyncOutcome.Exception, new Exception($"SyncMTSRecordState did not succeed. Results: {result}"));
            }

            Logger.Debug("SyncMTSRecordState succeeded for {MessageId} : {Result}", message.MessageId, result);
            return new MtsRecordSyncResult(MtsRecordSyncOutcome.Success, null);
        }
        catch (Exception ex) {
            Logger.Error(ex, "Exception processing message {MessageId}", message?.MessageId);
            return new MtsRecordSyncResult(MtsRecordSyncOutcome.Exception, ex);
        }
    }

    private void SendStatsPingTelemetry(string messageId, string eventType, string errorText) {
        // Every ping from this path carries error id 3; whether it was delivered is only logged.
        const uint error = 3;
        var success = SendTelemetry(error, messageId, eventType, errorText);
        Logger.Verbose("SendTelemetry succeeded: {Results}", success);
    }

    private bool SendTelemetry(uint errorId, string messageId, string eventType, string errorText) {
        messageId.NotNullOrEmpty(nameof(messageId));

        // Missing storage, record, bridge, license or account leaves the matching parameters null
        // rather than failing the ping.
        var mcRecord = _ncpStorage.MCRecord?.GetMCRecord(messageId);
        var bridge = _ncpStorage.BridgeStorage?.GetBridge();
        var pingParams = new PingParams {
            ModuleId = "24101",
            ErrorId = errorId,
            Params = new List<(string key, string? value)> {
                ("A", DateTimeOffset.UtcNow.ToString()),
                ("B", eventType),
                ("C", "SPL"),
                ("D", GetLicenseInfo()?.ProductId),
                ("G", _config.EndpointId),
                ("H", bridge?.Version.ToString()),
                ("J", errorText),
                ("L", _config.EndpointId),
                ("M", GetAccountInfo()?.Id),
                ("N", mcRecord?.MessageEvaluatorName),
                ("O", mcRecord?.MessageEvaluatorVersion.ToString()),
                ("P", mcRecord?.MessageCampaignId),
                ("Q", mcRecord?.MessageRunNumber),
                ("R", mcRecord?.MessagePSN),
                ("S", mcRecord?.MessageCampaignMode),
                ("T", mcRecord?.MessageVariant),
                ("U", mcRecord?.MessageInboxOwner)
            }
        };

        // License and account are looked up again through the callback on each ping.
        return _callback.SendCommand<Nil>(new StatReporterMessage { Params = pingParams }).Result;
    }

    private async Task SaveBridge(BridgeReference bridgeReference) {
        // The bridge is downloaded, required to return 200 OK, checked against the expected length
        // and SHA-256 digest, and only then stored; any failed check throws and nothing is saved.
        bridgeReference.NotNull(nameof(bridgeReference));
        bridgeReference.BridgeUrl.NotNull(nameof(bridgeReference.BridgeUrl));
        bridgeReference.ContentDigest.NotNull(nameof(bridgeReference.ContentDigest));

        var (statusCode, resourceStream) = await _ncpRestClient.GetMessageResourceAsync(new Uri(bridgeReference.BridgeUrl),
                _cancellationTokenSource.Token)
            .ConfigureAwait(true);
        if (statusCode != HttpStatusCode.OK) {
            Logger.Information("Bridge Download ResponseCode is Not success : {StatusCode}", statusCode);
            throw new NcpException($"Bridge Download ResponseCode is Not success : {statusCode}", NoErrorDetails);
        }

        if (bridgeReference.ContentLength != resourceStream.Length) {
            Logger.Error("Bridge Resource Length {ResourceLength} does not match with the expected content length {ContentLength}", resourceStream.Length, bridgeReference.ContentLength);
            throw new NcpException($"Bridge Resource Length {resourceStream.Length} does not match with the expected content length {bridgeReference.ContentLength}", NoErrorDetails);
        }

        var content = resourceStream.ToArray();
        if (!IsDigestMatching(content, bridgeReference.ContentDigest)) {
            Logger.Error("Bridge Digest does not match with the expected Digest {ContentDigest}", bridgeReference.ContentDigest);
            throw new NcpException($"Bridge Digest does not match with the expected Digest {bridgeReference.ContentDigest}", NoErrorDetails);
        }

        var bridgeStorage = new FileStorage {
            Version = bridgeReference.Version!.Value,
            ContentDate = DateTimeOffset.FromUnixTimeMilliseconds(bridgeReference.ContentDate),
            ContentDigest = bridgeReference.ContentDigest,
            ContentLength = bridgeReference.ContentLength,
            Uri = bridgeReference.BridgeUrl,
            Data = resourceStream.ToArray()
        };
        // A null BridgeStorage drops the download silently.
        _ncpStorage.BridgeStorage?.SaveBridge(bridgeStorage);
    }

    /// <summary>
    /// Same download, length and digest checks as for bridges, stored by evaluator name and
    /// version.
    /// </summary>
    private async Task SaveEvaluator(EvaluatorReference evaluatorReference) {
        evaluatorReference.NotNull(nameof(evaluatorReference));
        evaluatorReference.EvaluatorUrl.NotNull(nameof(evaluatorReference.EvaluatorUrl));
        evaluatorReference.ContentDigest.NotNull(nameof(evaluatorReference.ContentDigest));

        var (statusCode, resourceStream) = await _ncpRestClient.GetMessageResourceAsync(new Uri(evaluatorReference.EvaluatorUrl),
                _cancellationTokenSource.Token)
            .ConfigureAwait(true);
        if (statusCode != HttpStatusCode.OK) {
            Logger.Error("Evaluator Download ResponseCode is Not success : {StatusCode}", statusCode);
            throw new NcpException($"Evaluator Download ResponseCode is Not success : {statusCode}", NoErrorDetails);
        }

        // Here the expected length is nullable and is read through its Value.
        if (evaluatorReference.ContentLength!.Value != resourceStream.Length) {
            Logger.Error("Evaluator Resource Length {ResourceLength} does not match with the expected content length {ContentLength}", resourceStream.Length, evaluatorReference.ContentLength.Value);
            throw new NcpException($"Evaluator Resource Length {resourceStream.Length} does not match with the expected content length {evaluatorReference.ContentLength.Value}", NoErrorDetails);
        }

        var content = resourceStream.ToArray();
        if (!IsDigestMatching(content, evaluatorReference.ContentDigest)) {
            Logger.Error("Evaluator Digest does not match with the expected Digest {ContentDigest}", evaluatorReference.ContentDigest);
            throw new NcpException($"Evaluator Digest does not match with the expected Digest {evaluatorReference.ContentDigest}", NoErrorDetails);
        }

        var evaluatorStorage = new FileStorage {
            Name = evaluatorReference.EvaluatorName,
            Version = evaluatorReference.Version!.Value,
            ContentDate = DateTimeOffset.FromUnixTimeMilliseconds(evaluatorReference.ContentDate),
            ContentDigest = evaluatorReference.ContentDigest,
            ContentLength = evaluatorReference.ContentLength.Value,
            Uri = evaluatorReference.EvaluatorUrl,
            Data = resourceStream.ToArray()
        };
        _ncpStorage.EvaluatorStorage?.SaveEvaluator(evaluatorStorage);
    }

    /// <summary>
    /// Downloads into the caller's own FileStorage object, so after it returns that object holds
    /// the bytes and its other fields are saved as given.
    /// </summary>
    private async Task SaveResource(FileStorage fileStorage) {
        fileStorage.NotNull(nameof(fileStorage));
        fileStorage.Uri.NotNull(nameof(fileStorage.Uri));
        fileStorage.ContentDigest.NotNull(nameof(fileStorage.ContentDigest));

        var (statusCode, resourceStream) = await _ncpRestClient.GetMessageResourceAsync(new Uri(fileStorage.Uri),
                _cancellationTokenSource.Token)
            .ConfigureAwait(true);
        if (statusCode != HttpStatusCode.OK) {
            Logger.Information("Resource Download ResponseCode is Not success : {StatusCode}", statusCode);
            throw new NcpException($"Resource Download ResponseCode is Not success : {statusCode}", NoErrorDetails);
        }

        // Length is compared before the digest, so a truncated download fails without hashing.
        if (fileStorage.ContentLength != resourceStream.Length) {
            Logger.Error("Resource Length does not match with the expected content length " + "{ResourceLength} {ContentLength}", resourceStream.Length, fileStorage.ContentLength);
            throw new NcpException("Resource Length does not match with the expected content length", NoErrorDetails);
        }

        var content = resourceStream.ToArray();
        if (!IsDigestMatching(content, fileStorage.ContentDigest)) {
            Logger.Error("Resource Digest does not match with the expected Digest {ContentDigest}", fileStorage.ContentDigest);
            throw new NcpException($"Resource Digest does not match with the expected Digest {fileStorage.ContentDigest}", NoErrorDetails);
        }

        fileStorage.Data = resourceStream.ToArray();
        _ncpStorage.ResourceStorage?.SaveResource(fileStorage);
    }

    private bool IsDigestMatching(byte[] content, string? contentDigest) {
        // Each hash byte becomes two uppercase hex digits, e.g. 0x3A gives "3A"; the comparison
        // ignores case, so a lowercase expected digest still matches, and a null expected digest
        // never does.
        var bytes = _cryptoFactory.CreateSHA256()?.ComputeHash(content);
        var calculatedDigestStr = string.Empty;
        foreach (var b in bytes) {
            calculatedDigestStr += ((b & 0xf0) >> 4).ToString("X");
            calculatedDigestStr += (b & 0x0f).ToString("X");
        }

        return calculatedDigestStr.Equals(contentDigest, StringComparison.OrdinalIgnoreCase);
    }

    private async Task<bool> CheckAndCleanupStorage(CleanupMethod cleanup) {
        // Checks, cleans up once with the given methods, then checks again; false only when
        // storage is still full afterwards.
        if (await CheckStorage().ConfigureAwait(true)) return true;

        Logger.Information("Cleaning up NCP message cache because it's full");
        await CleanupStorage(cleanup).ConfigureAwait(true); // cleanup, perhaps remove some stuff

        if (await CheckStorage().ConfigureAwait(true)) // check again
        {
            Logger.Information("Freed up enough storage using {Method}", cleanup.ToString());
            return true;
        }

        Logger.Fatal("Failed to cleanup enough storage in NCP message cache.  Cannot download any more messages");
        return false;
    }

    /// <summary>
    /// As an async void handler, the raising code does not wait for recovery; RecoverCorruptedDb
    /// catches and logs its own errors.
    /// </summary>
    private async void OnCorruptDbDetected(object sender, CorruptDbDetectedEventArgs args) {
        Logger.Error("Corrupted DB detected {DbFile}, attempting recovery", args.DbPath);
        await RecoverCorruptedDb(args.DbPath);
    }

    private async Task RecoverCorruptedDb(string dbPath) {
        try {
            Logger.Debug("RecoverCorruptedDb: Deleting all files");
            // Wipes the whole message cache first, then re-syncs the endpoint's own messages,
            // reported with the RecoveryEndpointId source.
            await CleanupStorage(CleanupMethod.DeleteAllMessages);
            
            Logger.Debug("RecoverCorruptedDb: Syncing device messages for {Id}", _config.EndpointId);
            await SynchronizeMessagesTrackedAsync(_config.EndpointId, SynchronizationRequestSource.RecoveryEndpointId);
        }
        catch (Exception ex) {
            // The error is logged and not rethrown, since no caller is waiting on the handler.
            Logger.Error(ex, "Recover Corrupted DB failed");
        }
    }

    private void NotifyIfScriptMessageExpired(MCRecordData record) {
        // Only script messages whose extension record names an experiment get a notice; everything
        // else returns quietly.
        if (!IsScriptMessage(record.MessageId!, record)) {
            return;
        }

        // Runs as the pre-purge action, before the record is deleted, so the extension can still
        // be read.
        var extended = _ncpStorage.MCRecord.GetMCRecordExtension(record.MessageId!);
        if (extended == null || string.IsNullOrEmpty(extended.ExperimentName)) {
            return;
        }

        Logger.Debug("Script message, sending apply experiment args with enabled = false for {Id} name {Name}", record.MessageId, extended.ExperimentName);
        // Tells the product to disable the named experiment for this message id.
        var msg = new ApplyExperimentMessage {
            Experiment = new ApplyExperimentInput {
                MessageId = record.MessageId,
                Enabled = false,
                Name = extended.ExperimentName
            }
        };
        _callback.SendCommand<Nil>(msg);
    }

    private void RemoveUnreferencedEvaluators(IEnumerable<(string Name, int Version)> evaluators) {
        // Reloads every record after the purge deletions, so only references from surviving
        // records keep an evaluator.
        var remainingRecords = _ncpStorage.MCRecord.FindMCRecordList(new Dictionary<string, object>());
        foreach (var(name, version) in evaluators) {
            // The delete runs only when no record still uses that name and version; a failed
            // delete is logged and the loop continues. Repeated pairs in the list are checked
            // again each time.
            if (!HasEvaluatorReference(remainingRecords, name, version) && !_ncpStorage.EvaluatorStorage.DeleteEvaluator(name, version)) {
                Logger.Error("purged evaluator failed. Name:{Name}. Version:{Version}", name, version);
            }
        }
    }

    /// <summary>
    /// Shared purge: loads all records, lets the filter choose which to remove, then for each one
    /// runs the optional action, marks it Deleted, collects its evaluator and deletes its resource
    /// and record. Evaluators are cleaned afterwards and one event fires. callerMemberName receives
    /// the calling method's name for the log lines.
    /// </summary>
    private void PurgeMessages(Func<IReadOnlyCollection<MCRecordData>, IReadOnlyCollection<MCRecordData>> purgeFilter, Action<MCRecordData>? prePurgeAction = null, [System.Runtime.CompilerServices.CallerMemberName] string? callerMemberName = null) {
        var allRecords = _ncpStorage.MCRecord.FindMCRecordList(new Dictionary<string, object>());
        var recordCount = allRecords?.Count ?? 0;

        // No records, or a null list, means no work and no event.
        if (recordCount == 0) {
            Logger.Debug("{CallerName} : no MCRecords found, nothing to do", callerMemberName);
            return;
        }

        Logger.Debug("{CallerName} : Found {Count} records to consider", callerMemberName, recordCount);

        var messages = purgeFilter(allRecords!);

        Logger.Debug("{CallerName} : Purging {Count} messages", callerMemberName, messages.Count);

        // An empty selection returns before any deletion, evaluator cleanup or event.
        if (messages.Count == 0) {
            return;
        }

        var messageUpdateEventArgs = new MessageUpdatedEventArgs();
        var evaluatorList = new List<(string Name, int Version)>();

        foreach (var messageRecord in messages) {
            Logger.Debug("{CallerName} : Purging message {MessageId}", callerMemberName, messageRecord.MessageId);

            if (prePurgeAction is not null) {
                prePurgeAction(messageRecord);
            }

            messageUpdateEventArgs.Messages.Add((messageRecord.MessageId, MessageUpdatedEventArgs.MessageState.Deleted));
            evaluatorList.Add((messageRecord.MessageEvaluatorName, messageRecord.MessageEvaluatorVersion));

            // cleanup message, record and resource files
            var resourceDeleted = _ncpStorage.ResourceStorage.DeleteResource(messageRecord.MessageId, messageRecord.MessageContentVersion);
            if (!resourceDeleted) {
                Logger.Error("DeleteResource failed for message id: {MessageID}", messageRecord.MessageId);
            }

            if (!_ncpStorage.MCRecord.DeleteMCRecord(messageRecord.MessageId)) {
                Logger.Error("DeleteMCRecord failed for message id: '{MessageID}'", messageRecord.MessageId);
            }
        }

        // Runs after all records are deleted, so the purged records no longer count as references.
        RemoveUnreferencedEvaluators(evaluatorList);

        Logger.Debug("{CallerName} complete, firing updated event : {@MessageUpdatedEventArgs}", callerMemberName, messageUpdateEventArgs);
        // One event lists every purged id as Deleted.
        MessageUpdated?.Invoke(this, messageUpdateEventArgs);
    }
}
