/*
 * Pairs a prototype name with a version string and compares by value. Two instances are equal when
 * both strings match by ordinal comparison. The hash is built from the same tuple, so equal
 * instances hash alike, including when either string is null.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.AppInstances
{
    public class AppInfo
    {
        public AppInfo(string prototype, string version)
        {
            Prototype = prototype;
            Version = version;
        }

        public string Prototype { get; }

        public string Version { get; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // A null obj fails this pattern test, so Equals(null) returns false.
            if (!(obj is AppInfo other))
            {
                return false;
            }

            return Prototype == other.Prototype && Version == other.Version;
        }

        public override int GetHashCode() => (Prototype, Version).GetHashCode();
    }
}
