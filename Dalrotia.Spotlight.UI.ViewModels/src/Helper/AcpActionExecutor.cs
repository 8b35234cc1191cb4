/*
 * Posts a keep-connection-open action to the launcher's /actions endpoint through the injected ACP
 * client, without waiting on or reading the reply.
 */
using Dalrotia.Spotlight.Common.Interface.Acp;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// Registered with the container as the IAcpActionExecutor implementation, so callers that
    /// depend on that interface receive this class.
    /// </summary>
    [Export(typeof(IAcpActionExecutor))]
    public class AcpActionExecutor : IAcpActionExecutor
    {
        private readonly IAcpClient _acpClient;

        public AcpActionExecutor(IAcpClient acpClient)
        {
            _acpClient = acpClient;
        }

        public void KeepConnectionOpen()
        {
            // Serializes to
            // {"data":{"type":"actions","attributes":{"action":"keepconnectionopen"}}}.
            var data = new
            {
                data = new
                {
                    type = "actions",
                    attributes = new
                    {
                        action = "keepconnectionopen"
                    }
                }
            };
            // Default Newtonsoft settings keep the anonymous members' lowercase names, which the
            // expected body relies on.
            var json = JsonConvert.SerializeObject(data);

            // The response is ignored. The empty callback only satisfies Post.
            _acpClient.Post(new Request("launcher", "/actions", json), resp => { });
        }
    }
}
