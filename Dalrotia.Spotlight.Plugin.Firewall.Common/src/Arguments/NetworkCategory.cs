/*
 * Network categories; Trusted is an alias of Private, and both are numeric 0.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments
{
    [Serializable]
    public enum NetworkCategory
    {
        Private = 0,
        Public = 1,
        Domain = 2,
        Trusted = Private
    }
}
