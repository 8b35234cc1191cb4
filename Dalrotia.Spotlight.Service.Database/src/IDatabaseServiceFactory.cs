/*
 * Creates a database service for a given file, writable unless readOnly is passed as true.
 */
namespace Dalrotia.Spotlight.Service.Database
{
    public interface IDatabaseServiceFactory
    {
        IDatabaseService CreateDatabaseService(string dbFileName, bool readOnly = false);
    }
}
