namespace Dalrotia.Spotlight.Common.Utils.Features
{
    /// <summary>
    /// The feature names; the features are stored and looked up by these names (nameof).
    /// </summary>
    public enum Features
    {
    }
}
