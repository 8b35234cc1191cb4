/*
 * Extends the database contract with Flush, which SecureDatabaseService implements by writing its
 * in-memory database to its encrypted file.
 */
namespace Dalrotia.Spotlight.Service.Database
{
    public interface ISecureDatabaseService : IDatabaseService
    {
        void Flush();
    }
}
