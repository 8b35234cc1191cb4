using System;
using MessageRpc.Net;
using Newtonsoft.Json.Linq;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Records the calls of the service objects built on it instead of sending them, then sends
    /// them to the service in one batch through IMessageRecorder: RunAsTrusted for a trusted
    /// client, RunAsAdmin behind one elevation prompt. A recorded call returns the default of its
    /// result type; events cannot be subscribed through a recorder.
    /// </summary>
    public class MessageRecorder : Proxy<IMessageRecorder>, IMessageRecorder, IMessenger
    {
        private readonly JArray _calls = new JArray();

        public MessageRecorder(EppClient client) : base(client)
        {
        }

        object IMessenger.Invoke(string service, string member, object[] args, Type resultType, int timeoutMilliseconds)
        {
            _calls.Add(new JObject
            {
                ["service"] = service,
                ["member"] = member,
                ["args"] = JArray.FromObject(args)
            });
            return resultType != null && resultType.IsValueType ? Activator.CreateInstance(resultType) : null;
        }

        void IMessenger.Subscribe(string service, string eventName, object sender, Delegate handler)
        {
            throw new NotSupportedException("Events cannot be subscribed through a message recorder.");
        }

        void IMessenger.Unsubscribe(string service, string eventName, Delegate handler)
        {
            throw new NotSupportedException("Events cannot be subscribed through a message recorder.");
        }

        public bool SendCallsWithoutUacForTrustedClients(JObject obj = null)
        {
            return Call<bool>(nameof(SendCallsWithoutUacForTrustedClients), obj ?? RecordedCalls());
        }

        public bool SendCallsWithOnlyOneUac(JObject obj = null)
        {
            return Call<bool>(nameof(SendCallsWithOnlyOneUac), obj ?? RecordedCalls());
        }

        /// <summary>
        /// Without an argument, sends the calls recorded so far.
        /// </summary>
        public bool RunAsTrusted(JObject obj = null)
        {
            return Call<bool>(nameof(RunAsTrusted), obj ?? RecordedCalls());
        }

        public bool RunAsAdmin(JObject obj = null)
        {
            return Call<bool>(nameof(RunAsAdmin), obj ?? RecordedCalls());
        }

        private JObject RecordedCalls()
        {
            return new JObject { ["calls"] = _calls };
        }
    }
}
