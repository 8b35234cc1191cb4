namespace Dalrotia.Spotlight.Service.Database.PersistentData
{
    /// <summary>
    /// Persistent data kept in the encrypted database (ISecureDatabaseService).
    /// </summary>
    public interface ISecurePersistentData : IPersistentData
    {
    }
}
