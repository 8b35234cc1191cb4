/*
 * Pinned leaf thumbprints, leaf common names and intermediate public keys that signature checks
 * match against.
 */
namespace Dalrotia.Common.JWT
{
  public class TrustedCerts
  {
    public string[] LeafThumbprints { get; set; }
    public string[] CommonNames { get; set; }
    public string[] PublicKeys { get; set; }
  }
}
