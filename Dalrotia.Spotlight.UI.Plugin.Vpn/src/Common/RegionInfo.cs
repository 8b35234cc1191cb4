/*
 * Describes one VPN region for binding: its id, its name, whether it needs a paid license, and a
 * latency that raises change notification when set. Equality and hashing use only Id, so two
 * instances with the same id count as the same region. Image takes the flag key from the id's
 * prefix and falls back to the world flag.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Common
{
  using Dalrotia.Common.Guards;
  using Dalrotia.Spotlight.Core.Ui.Resources;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
  using JetBrains.Annotations;
  using Prism.Mvvm;

  public class RegionInfo : BindableBase
  {
    private readonly IImagePathProvider _imagePathProvider;

    private const string WorldFlagImageKey = "World_Flag";
    private const char Separator = '_';
    private const string PostFix = "_Flag";

    private int _latency;

    /// <summary>
    /// IsPro is true only when LicenseType is exactly "paid", compared case-sensitively.
    /// </summary>
    public RegionInfo(IImagePathProvider imagePathProvider, RemoteConnectionSettings settings)
      : this(imagePathProvider, Guard.NotNull(settings, nameof(settings)).Id, settings.Name, settings.LicenseType == "paid", settings.Latency)
    {
    }

    public RegionInfo(IImagePathProvider imagePathProvider, string id, string name, bool isPro, int latency)
    {
      _imagePathProvider = Guard.NotNull(imagePathProvider, nameof(imagePathProvider));
      Id = id;
      Name = name;
      IsPro = isPro;
      Latency = latency;
    }

    public string Id { get; }

    public string Name { get; }

    public bool IsPro { get; }

    public int Latency
    {
      get => _latency;
      set => SetProperty(ref _latency, value);
    }

    /// <summary>
    /// Falls back to the world flag image when the flag lookup returns null.
    /// </summary>
    [NotNull]
    public object Image => GetFlagImagePath() ?? _imagePathProvider.GetImagePath(WorldFlagImageKey);

    public override bool Equals(object obj)
    {
      return obj is RegionInfo other && Id == other.Id;
    }

    public override int GetHashCode()
    {
      // Id must not be null here, or hashing throws a NullReferenceException.
      return Id.GetHashCode();
    }

    [CanBeNull]
    private string GetFlagImagePath()
    {
      // The id "nearest" uses its own image instead of a region-code key.
      if (Id == "nearest")
      {
        return _imagePathProvider.GetImagePath("imgFlagNearest");
      }

      var indexOfSeparator = Id.IndexOf(Separator);
      // For example, the id "us_east" gives the code "us" and the key "US_Flag", while an id with
      // no underscore, such as "de", gives "DE_Flag".
      var regionCode = indexOfSeparator == -1 ? Id : Id.Substring(0, indexOfSeparator);
      var resourceKey = $"{regionCode.ToUpperInvariant()}{PostFix}";

      return _imagePathProvider.GetImagePath(resourceKey);
    }
  }
}
