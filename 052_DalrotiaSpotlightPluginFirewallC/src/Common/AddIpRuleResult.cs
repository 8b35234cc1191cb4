namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Common
{
    /// <summary>
    /// Explicit values keep each code stable if members are reordered.
    /// </summary>
    public enum AddIpRuleResult
    {
        Success = 0,
        InvalidIpAddress = 1,
        GenericError = 2,
    }
}
