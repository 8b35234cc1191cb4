/*
 * Limits the types Json.NET may name in "$type" metadata: incoming names resolve only to types
 * TypeResolver allows, otherwise an InvalidOperationException is thrown, and outgoing names carry
 * no assembly version.
 */
namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging
{
    using Dalrotia.Spotlight.Common.Communication.Common;

    using Newtonsoft.Json.Serialization;

    using System;

    public class MessageEnvelopeSerializationBinder : ISerializationBinder
    {
        public Type BindToType(string assemblyName, string typeName)
        {
            Type type = TypeResolver.TryGetType(typeName).ValueOrThrow(() => new InvalidOperationException("Could not find type " + typeName));
            if (!TypeResolver.IsAllowedType(type))
            {
                throw new InvalidOperationException("Not allowed type " + type.FullName);
            }

            return type;
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            // With assemblyName null, typeName alone forms the written name, e.g. "Ns.Foo,
            // MyAssembly".
            typeName = serializedType.FullName + ", " + serializedType.Assembly.GetName().Name;
        }
    }
}
