/*
 * Plain description of a service: its name, display name and a shadow-copy protection flag.
 */
namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public class ServiceInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsShadowCopyProtected { get; set; }
    }
}
