/*
 * Supplies the operating system id from the core module; it is fetched once on first read and then
 * reused.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products;

using System;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using DryIocAttributes;

[ExportEx(typeof(IOsIdProvider))]
internal sealed class OsIdProvider : IOsIdProvider
{
    private readonly Lazy<int> _osId;

    /// <summary>
    /// A failed lookup stores 0, the default int, for good and is not retried.
    /// </summary>
    public OsIdProvider(IOpswatCore opswatCore) =>
        _osId = new Lazy<int>(() => opswatCore.GetOsInfo().Match(
            info => info.OsId,
            _ => (int)default));

    public int Id => _osId.Value;
}
