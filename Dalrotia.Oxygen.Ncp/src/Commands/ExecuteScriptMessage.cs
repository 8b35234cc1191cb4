/*
 * A script request for the message named by NcpMessageId, with a MaxExecutionTime integer, a
 * ScriptMode string and free-form AdditionalParams; its ReturnType is the Bridge.Api Status type.
 */
using System;
using Dalrotia.Oxygen.Ncp.Bridge.Api;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    public class ExecuteScriptMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{D0756A36-0241-480E-80C6-DB03B1A3C53A}");
        public static Type ReturnType => typeof(Status);

        public ExecuteScriptMessage()
        {
            Id = MessageId;
        }

        public string NcpMessageId { get; set; }
        public int MaxExecutionTime { get; set; }
        public string ScriptMode { get; set; }
        public string AdditionalParams { get; set; }
    }
}
