using System;
using Dalrotia.Spotlight.Service.Database;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database
{
    public interface IDatabaseInstance : IDisposable
    {
        DatabaseType DatabaseType { get; }

        IDatabaseService DatabaseService { get; }

        void OpenDatabase(bool readOnly);

        void ReleaseDatabase(TimeSpan delay);
    }
}
