// Replaces Dalrotia.Acp.ResourceLocation of the maker's Dalrotia.Acp library: a host and a path on the message bus.
using System;
using Newtonsoft.Json;

namespace Dalrotia.Acp
{
    /// <summary>
    /// Where a resource lives: a host name (compared without regard to case) and a path. The path "*" stands for
    /// every path of its host.
    /// </summary>
    public class ResourceLocation : IEquatable<ResourceLocation>
    {
        public const string AnyPath = "*";

        public ResourceLocation()
        {
        }

        public ResourceLocation(string host, string path)
        {
            Host = host;
            Path = path;
        }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        /// <summary>
        /// True when a resource at this location serves the other location: same host, and this path is "*",
        /// the same path, or a parent of it ("/v2/devices" serves "/v2/devices/5" and "/v2/devices?filter=x",
        /// not "/v2/devices-old").
        /// </summary>
        public bool CheckMatch(ResourceLocation other)
        {
            if (other == null || !string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase) || Path == null || other.Path == null)
            {
                return false;
            }

            return Path == AnyPath || IsSameOrParentPath(Path, other.Path);
        }

        /// <summary>How specific the path is, so the most specific of several matching resources can be chosen.</summary>
        internal int Specificity => Path == AnyPath ? -1 : (Path?.Length ?? 0);

        internal static bool IsSameOrParentPath(string parent, string path)
        {
            var trimmedParent = parent.TrimEnd('/');
            if (string.Equals(path, parent, StringComparison.OrdinalIgnoreCase) || string.Equals(path, trimmedParent, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!path.StartsWith(trimmedParent, StringComparison.OrdinalIgnoreCase) || path.Length == trimmedParent.Length)
            {
                return false;
            }

            var next = path[trimmedParent.Length];
            return next == '/' || next == '?';
        }

        public bool Equals(ResourceLocation other)
        {
            return other != null
                   && string.Equals(Host, other.Host, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Path, other.Path, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => Equals(obj as ResourceLocation);

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Host?.ToLowerInvariant().GetHashCode() ?? 0) * 397) ^ (Path?.GetHashCode() ?? 0);
            }
        }

        public override string ToString() => $"{Host}:{Path}";
    }
}
