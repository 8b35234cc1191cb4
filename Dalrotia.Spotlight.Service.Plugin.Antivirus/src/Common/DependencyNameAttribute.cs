using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Names the dependency a constructor parameter stands for; the container still resolves the
    /// parameter by its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class DependencyNameAttribute : Attribute
    {
        public DependencyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
