/*
 * Supplies the OS version, a culture code and a fixed platform name that StatReporter adds to
 * every ping.
 */
using System;
using System.Globalization;
using DryIocAttributes;


namespace Dalrotia.Oxygen.StatReporter
{
  [ExportEx(typeof(IDeviceInfo), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  public class DeviceInfo : IDeviceInfo
  {
    public string GetOSVersion()
    {
      var version = Environment.OSVersion.Version;
      return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    public string GetTraditionalLcid()
    {
      var lcid = CultureInfo.CurrentCulture.LCID;
      // The low byte is the first part; the rest is shifted down past its trailing zero bits, so
      // 0x0409 gives 9, and 4 becomes 1, giving "09.01".
      var primaryLoc = lcid & 0x0FF;
      lcid >>= 8;
      for (; 0 != lcid && 0 == (lcid & 0x1); lcid >>= 1)
        ;
      var sublcid = lcid;
      return $"{primaryLoc:D2}.{sublcid:D2}";
    }

    public string GetPlatform()
    {
      return "windows";
    }
  }
}
