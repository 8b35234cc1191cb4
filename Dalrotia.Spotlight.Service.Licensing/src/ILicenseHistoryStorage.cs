namespace Dalrotia.Spotlight.Service.Licensing
{
    /// <summary>
    /// Offers write only access for a history.
    /// </summary>
    public interface ILicenseHistoryStorage
    {
        /// <summary>
        /// Appends an entry to the license history.
        /// </summary>
        void Add(LicenseEntry entry);
    }
}
