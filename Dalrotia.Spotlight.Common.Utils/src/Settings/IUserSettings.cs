namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// The settings of the signed-in Windows user, read and written.
    /// </summary>
    public interface IUserSettings : ISettings
    {
    }
}
