/*
 * Produces the ACP request that asks the external antivirus to open a user interface view, passing
 * the current Windows user's SID and a view parameter such as "#/status".
 */
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    internal sealed class ExternalUiAvRequestFactory : IExternalAvRequestFactory
    {
        private readonly string _parameter;

        public ExternalUiAvRequestFactory(string parameter)
        {
            _parameter = parameter;
        }

        public Request Create()
        {
            // The SID is read at Create time, that is on each command execution. If the identity
            // has no User, sid becomes null and is still serialized as a null value.
            return new Request("antivirus",
                               "/user-interfaces",
                               JsonConvert.SerializeObject(new { data = new { type = "user-interfaces", attributes = new { sid = WindowsIdentity.GetCurrent().User?.Value, parameters = _parameter } } }));
        }
    }
}
