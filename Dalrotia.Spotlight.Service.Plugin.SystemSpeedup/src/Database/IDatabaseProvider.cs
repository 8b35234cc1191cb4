using System;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database
{
    /// <summary>
    /// Shares one database service per DatabaseType among its users.
    /// </summary>
    public interface IDatabaseProvider : IDisposable
    {
        IDatabaseService GetDatabase(DatabaseType database, bool readOnly = false);

        void ReleaseDatabase(DatabaseType database);

        void ReleaseDatabase(DatabaseType database, TimeSpan delay);
    }
}
