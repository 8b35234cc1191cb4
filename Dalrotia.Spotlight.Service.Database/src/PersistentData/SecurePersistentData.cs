/*
 * Same section and key storage as PersistentData, but built on the secure database service, so
 * values are kept in its encrypted file.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Database.PersistentData
{
    [ExportEx(typeof(ISecurePersistentData))]
    public sealed class SecurePersistentData : PersistentData, ISecurePersistentData
    {
        public SecurePersistentData(ISecureDatabaseService databaseService) : base(databaseService)
        {
        }
    }
}
