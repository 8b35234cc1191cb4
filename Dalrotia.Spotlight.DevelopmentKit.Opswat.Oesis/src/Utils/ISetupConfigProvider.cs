namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils
{
    /// <summary>
    /// The SDK's setup configuration as the JSON it is set up with.
    /// </summary>
    internal interface ISetupConfigProvider
    {
        string GetConfig();
    }
}
