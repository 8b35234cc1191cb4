namespace Dalrotia.Spotlight.Core.Ui.Licensing
{
    /// <summary>
    /// Marks a license that was not reported by the service, such as the initial free one.
    /// </summary>
    public interface IFakeLicense
    {
    }
}
