/*
 * Opens the LiteDB file statsreporter.db in a statReporter folder under the configured storage
 * path and hands out one StatsPingRecord over it. Dispose closes the database to release its file
 * lock and clears the field, so a second Dispose does nothing.
 */
using System;
using System.IO;
using Dalrotia.Oxygen.Common;
using DryIocAttributes;
using LiteDB;

namespace Dalrotia.Oxygen.StatReporter
{
  [ExportEx(typeof(IStatsReporterStorage), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  public class StatsReporterStorage : IStatsReporterStorage
  {
    private ILiteDatabase _db;
    private IStatsPingRecord _statsPingRecord;
    private readonly object _lock = new object();
    private IOxygenConfiguration _oxygenConfig;

    public StatsReporterStorage(IOxygenConfiguration oxygenConfig)
    {
      _oxygenConfig = oxygenConfig;
      var fullPath = Path.Combine(oxygenConfig.StoragePath, "statReporter");
      // The bool result is ignored; if creation fails, the error is only logged and _db stays
      // null.
      CreateStorage(fullPath);
    }

    public void Dispose()
    {
      /* Needed to release LiteDB exlusive file lock
       * otherwise this can lead to interfering with other
       * modules that try to acquire file lock concurrently. */
      if (_db != null)
      {
        _db.Dispose();
        _db = null;
      }
    }

    public IStatsPingRecord StatsPingRecord
    {
      get
      {
        if (_statsPingRecord == null)
        {
          // Created once and reused, so every caller shares the same record store and its lock.
          _statsPingRecord = new StatsPingRecord(_db);
        }
        return _statsPingRecord;
      }
    }

    private bool CreateStorage(string storageDirName)
    {
      try
      {
        lock (_lock)
        {
          // The lock and the null check make creation run only once, even if this method is called
          // again.
          if (_db == null) /* Let it initialize only once. */
          {
            Directory.CreateDirectory(storageDirName);
            var filename = Path.Combine(storageDirName, "statsreporter.db");
            _db = new LiteDatabase(new ConnectionString
            {
              Filename = filename,
            });

            _oxygenConfig.Logger.Verbose("stats storage db created");
          }
        }
        return true;
      }
      catch (Exception e)
      {
        _oxygenConfig.Logger.Error(e, "Exception fetching stats ping records");
        return false;
      }
    }
  }
}
