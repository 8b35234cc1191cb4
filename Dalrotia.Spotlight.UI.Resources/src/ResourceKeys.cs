namespace Dalrotia.Spotlight.UI.Resources;

/// <summary>
/// Translation keys that the plug-ins pass on by name.
/// </summary>
public static class ResourceKeys
{
    public const string MsgErrorWiHasError = nameof(MsgErrorWiHasError);
}
