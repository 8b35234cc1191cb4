/*
 * Keeps the set of product identifiers to update at next reboot as a JSON string in one registry
 * value under the SoftwareUpdater key. Each operation re-reads and deserialises the whole set. Put
 * and Remove write the set back only when it actually changed. Read failures are logged and
 * treated as an empty set, while write failures are logged and not rethrown.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using DryIocAttributes;
using Microsoft.Win32;
using Serilog;

/// <summary>
/// Service that caches products to be updated during the next reboot.
/// </summary>
[ExportEx(typeof(IUpdateOnRebootCache))]
public sealed class UpdateOnRebootCache : IUpdateOnRebootCache
{
    private const string UpdateOnRebootAppsValueName = "UpdateOnRebootApps";
    private readonly IJsonConverter _jsonConverter;
    private readonly IRegistry _registry;
    private readonly string _softwareUpdaterKey = Path.Combine(ProductDefinitions.RegKey, "SoftwareUpdater");
    private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateOnRebootCache>();

    public UpdateOnRebootCache(IJsonConverter jsonConverter, IRegistry registry)
    {
        _registry = registry;
        _jsonConverter = jsonConverter;
    }

    public void Put(ProductIdentifier productId)
    {
        var signatures = GetAll();
        if (!signatures.Add(productId))
        {
            return;
        }

        CacheAppSignatures(signatures);
    }

    public bool Contains(ProductIdentifier product)
    {
        var signatures = GetAll();
        return signatures.Contains(product);
    }

    /// <summary>
    /// The set is read once and then checked for each product, stopping at the first match.
    /// </summary>
    public bool ContainsAny(IEnumerable<ProductIdentifier> products)
    {
        var signatures = GetAll();
        return products.Any(signatures.Contains);
    }

    public void Remove(ProductIdentifier productId)
    {
        var signatures = GetAll();
        if (!signatures.Remove(productId))
        {
            return;
        }

        CacheAppSignatures(signatures);
    }

    /// <summary>
    /// Deletes the whole value, so the next read finds null and starts from an empty set.
    /// </summary>
    public void Clear() => _registry.DeleteValue(_softwareUpdaterKey, UpdateOnRebootAppsValueName, false);

    /// <summary>
    /// A missing value and a read or parse error both give an empty set, so callers cannot tell the
    /// two cases apart.
    /// </summary>
    private HashSet<ProductIdentifier> GetAll()
    {
        try
        {
            var value = _registry.GetValue(_softwareUpdaterKey, UpdateOnRebootAppsValueName, null, false);
            // The value is cast to string, so a stored value of another type throws and is handled
            // by the catch below.
            return value is null
                ? new HashSet<ProductIdentifier>()
                : _jsonConverter.Deserialize<HashSet<ProductIdentifier>>((string)value);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to get update-on-reboot apps");
            return new HashSet<ProductIdentifier>();
        }
    }

    /// <summary>
    /// Rewrites the whole serialised set each time. A failed write is logged and not rethrown, so
    /// Put and Remove still return normally.
    /// </summary>
    private void CacheAppSignatures(HashSet<ProductIdentifier> signatures)
    {
        try
        {
            var serialized = _jsonConverter.SerializeObject(signatures);
            _registry.SetValue(_softwareUpdaterKey, UpdateOnRebootAppsValueName, serialized, RegistryValueKind.String, false);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to cache update-on-reboot apps");
        }
    }
}
