namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging
{
    using Dalrotia.Spotlight.Common.Communication.Common;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Utils.Logging;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using Serilog;

    using System;
    using System.Linq;
    using System.Reflection;

    [Serializable]
    public class MessageEnvelope
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger<MessageEnvelope>(Component.Communication);

        /// <summary>
        /// Configure the JSON serializer according to the IPC library's needs.
        /// <a href="https://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_JsonSerializerSettings.htm">JsonSerializerSettings</a>
        /// <ul>
        ///   <li>NullValueHandling = NullValueHandlingAttribute. Hm, Default works for now, but I think Ignore makes more sense.</li>
        ///
        ///   <li>TypeNameHandling = Auto. We need the type of the objects that we receive, and we cannot change the message structure (to make wrapper objects e.g.), so this seems to be the way to go.
        ///           Who encodes and decodes this information, and how - since this needs to go over a text pipe - if the the sender and receiver cannot agree on the content - remain open architecture questions.</li>
        ///
        ///   <li>MaxDepth = 64. Limits the nesting depth of incoming messages.</li>
        ///
        ///   <li>SerializationBinder = <see cref="MessageEnvelopeSerializationBinder"/>. Only allowed types are resolved.</li>
        /// </ul></summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            MaxDepth = 64,
            SerializationBinder = new MessageEnvelopeSerializationBinder(),
        };

        /// <summary>
        /// The message is encapsulated in an other object in order to make serialization easier, we could serialize a <see cref="DefaultMessage"/>
        /// object directly, and add all the actual message paramqeters at the end, but that's complex and ugly.
        /// </summary>
        public DefaultMessage Message { get; set; }

        /// <summary>
        /// The wire format is "TypeName:json", split at the first colon.
        /// </summary>
        public static MessageEnvelope Deserialize(string msg)
        {
            var newMessageEnvelope = new MessageEnvelope();

            int index = msg.IndexOf(":", StringComparison.Ordinal);

            // A colon at position 0, a missing colon or a colon at the end, such as "X:", returns
            // an envelope whose Message is null instead of throwing.
            if (index <= 0 || index >= msg.Length - 1)
            {
                Logger.Error("Deserialize - invalid message (invalid type specifier): {Msg}", msg);
                return newMessageEnvelope;
            }

            string typeName = msg.Substring(0, index);
            // Unknown and disallowed types throw and propagate to the caller. Nested "$type" names
            // are checked separately by the binder in Settings.
            Type type = TypeResolver.TryGetType(typeName).ValueOrThrow(() => new InvalidOperationException("Could not find type " + typeName));
            if (!TypeResolver.IsAllowedType(type))
            {
                Logger.Error("Deserialize - type {Type} is not allowed", type.FullName);
                throw new InvalidOperationException("Not allowed type " + type.FullName);
            }

            try
            {
                // The resolved type must derive from DefaultMessage. An InvalidCastException here
                // is not caught by the handlers below.
                newMessageEnvelope.Message = (DefaultMessage)JsonConvert.DeserializeObject(msg.Substring(index + 1), type, Settings);
            }
            catch (JsonSerializationException)
            {
                Logger.Debug("Failed to deserialize message {Msg}\r\n", msg);
                throw;
            }
            catch (InvalidOperationException ex)
            {
                Logger.Error(ex, "Exception in serializer.Deserialize");
                throw;
            }
            return newMessageEnvelope;
        }

        public string Serialize()
        {
            if (Message == null)
            {
                Logger.Error("Serialize - invalid Message");
                // "{}" contains no colon, so Deserialize treats it as invalid and returns an empty
                // envelope.
                return "{}";
            }

            Type type = this.Message.GetType();
            try
            {
                return type.AssemblyQualifiedName + ":" + JsonConvert.SerializeObject(value: this.Message, Settings);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Error(ex, "Exception in _serializer.Serialize - circular reference?");
                throw;
            }
            catch (ArgumentException ex)
            {
                Logger.Error(ex, "Exception in _serializer.Serialize - recursion limit reached (100)?");
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception in _serializer.Serialize.");
                throw;
            }
        }

        public bool TryExtractMethod(Type type, out MethodInfo mi)
        {
            // A method declared on an interface is preferred over one found on the type itself,
            // and the first interface match wins.
            mi = type?.GetInterfaces().Select(x => x.GetMethod(this.Message.Method)).NonNull().FirstOrDefault() ??
                 type?.GetMethod(this.Message.Method);
            if (mi == null || !mi.IsPublic)
            {
                Logger.Error("Method {Method} in {Type} is not implemented", this.Message.Method, type);
                return false;
            }

            if (mi.IsGenericMethod)
            {
                mi = this.MakeGenericMethod(mi);
            }

            return true;
        }

        private MethodInfo MakeGenericMethod(MethodInfo mi)
        {
            // Type.GetType needs an assembly-qualified name for types outside the core library and
            // calling assembly. Otherwise all loaded non-dynamic assemblies are searched.
            Type type = Type.GetType(this.Message.Type);
            if (type == null)
            {
                try
                {
                    type = AppDomain.CurrentDomain.GetAssemblies()
                                    .Where(p => !p.IsDynamic)
                                    .Select(assembly => assembly.GetType(this.Message.Type, false))
                                    .FirstOrDefault(t => t != null);
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, "Cannot get generic method for message type {Type}", this.Message.Type);
                }
            }

            // object stays allowed: the settings client sends SetSetting<object> for DeleteAll.
            if (type != null && type != typeof(object) && !TypeResolver.IsAllowedType(type))
            {
                Logger.Error("MakeGenericMethod - type {Type} is not allowed", type.FullName);
                throw new InvalidOperationException("Not allowed type " + type.FullName);
            }

            return mi.MakeGenericMethod(type);
        }
    }
}
