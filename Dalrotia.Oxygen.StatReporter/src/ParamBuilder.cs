/*
 * Turns a fully populated SendPingParams into the form-encoded body that StatReporter posts. Every
 * text field and the extra parameter list are checked first. The fixed fields then go out in a set
 * order, followed by the caller's key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalrotia.Common.Guards;
using DryIocAttributes;

namespace Dalrotia.Oxygen.StatReporter
{
  [ExportEx(typeof(IParamBuilder), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  public class ParamBuilder : IParamBuilder
  {
    public string BuildDataString(SendPingParams pingParams)
    {
      Guard.NotNull(pingParams, nameof(pingParams));
      Guard.NotNullOrEmpty(pingParams.ModuleId, "ModuleId");
      Guard.NotNullOrEmpty(pingParams.Platform, "Platform");
      Guard.NotNullOrEmpty(pingParams.OSVersion, "OSVersion");
      Guard.NotNullOrEmpty(pingParams.Product, "Product");
      Guard.NotNullOrEmpty(pingParams.Version, "Version");
      Guard.NotNullOrEmpty(pingParams.Language, "Language");
      Guard.NotNullOrEmpty(pingParams.MachineId, "MachineId");
      Guard.NotNullOrEmpty(pingParams.SKU, "SKU");
      Guard.NotNullOrEmpty(pingParams.PSN, "PSN");
      Guard.NotNullOrEmpty((ICollection<(string, string)>)pingParams.Params, nameof(pingParams.Params));

      // Zero is rejected as a missing trigger time; ErrorId is not checked, so error=0 is valid.
      if (pingParams.ClientTriggerTime == 0)
      {
        var exception = "Ping is missing client trigger time.";
        throw new ArgumentException(exception);
      }

      var pingData = new StringBuilder();
      pingData.AppendFormat("module={0}&error={1}", pingParams.ModuleId, pingParams.ErrorId);
      pingData.AppendFormat("&platform={0}", pingParams.Platform);
      pingData.AppendFormat("&OS={0}", pingParams.OSVersion);
      pingData.AppendFormat("&product={0}", pingParams.Product);
      pingData.AppendFormat("&version={0}", pingParams.Version);
      pingData.AppendFormat("&language={0}", pingParams.Language);
      pingData.AppendFormat("&MID={0}", pingParams.MachineId);
      pingData.AppendFormat("&SKU={0}", pingParams.SKU);
      pingData.AppendFormat("&PSN={0}", pingParams.PSN);
      pingData.AppendFormat("&ctt={0}", pingParams.ClientTriggerTime);

      // hits is left out for 0 or 1, so a single hit and an unset count produce the same string.
      if (pingParams.Hits > 1)
      {
        pingData.AppendFormat("&hits={0}", pingParams.Hits);
      }

      // Only values are escaped, and only these four characters; for example ("msg", "a b&c")
      // becomes &msg=a%20b%26c. Keys go in as given.
      foreach(var (key, value) in pingParams.Params)
      {
        // replace characters that break the endpoint
        var encodedValue = value.Replace("&", "%26").Replace("=", "%3D").Replace("?", "%3F").Replace(" ", "%20");
        pingData.AppendFormat("&{0}={1}", key, encodedValue);
      }

      return pingData.ToString();
    }
  }
}
