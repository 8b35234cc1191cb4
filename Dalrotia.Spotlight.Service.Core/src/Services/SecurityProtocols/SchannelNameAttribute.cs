using System;

namespace Dalrotia.Spotlight.Service.Core.Services.SecurityProtocols
{
    /// <summary>
    /// The name under which Schannel keeps a protocol's settings in the registry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SchannelNameAttribute : Attribute
    {
        public SchannelNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
