/*
 * Declares two request/response delegates for setting and reading status. Each handler returns a
 * response instead of void. An event built on them that has several subscribers hands back only
 * the last subscriber's return value.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public delegate Dalrotia.Spotlight.Common.Interface.Response.DefaultResponse SetStatusEventHandler(
        object sender,
        Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.SetStatusArgs args);
    public delegate Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response.GetStatusResponse GetStatusEventHandler(
        object sender,
        Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments.GetStatusArgs args);
}
