/*
 * Stores pending pings in one LiteDB collection, keyed by PingID. Each call takes this instance's
 * ReaderWriterLock with a 500 ms timeout and releases it in finally; GetRecord takes the reader
 * side and the others take the writer side. Failures are logged and rethrown, except in
 * DeleteRecord, which logs them and returns false.
 */
using LiteDB;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Guards;

namespace Dalrotia.Oxygen.StatReporter
{
  public class StatsPingRecord : IStatsPingRecord
  {
    private const string CollectionName = "statspingrecord";
    private readonly ILiteDatabase _db;
    private readonly ReaderWriterLock _rwl;
    private readonly int _timeOut;

    public StatsPingRecord(ILiteDatabase db)
    {
      // Lock waits are in milliseconds; AcquireReaderLock and AcquireWriterLock throw
      // ApplicationException when the timeout expires.
      _timeOut = 500;
      _rwl = new ReaderWriterLock();
      _db = db;
    }

    public StatsPingRecordData GetRecord(ILogger logger, string pingId)
    {
      Guard.NotNullOrEmpty(pingId, nameof(pingId));
      try
      {
        _rwl.AcquireReaderLock(_timeOut);
        var col = _db.GetCollection<StatsPingRecordData>(CollectionName);
        // An empty collection returns null with an informational log; otherwise FindById returns
        // the match, or null when the id is absent.
        if (col.Count() == 0)
        {
          logger.Information($"{nameof(StatsPingRecordData)} collection {{CollectionName}} is empty", StatsPingRecord.CollectionName);
          return null;
        }

        return col.FindById(pingId);
      }
      catch (System.Exception e)
      {
        logger.Error(e, "Exception in getting MCRecord");
        throw;
      }
      finally
      {
        _rwl.ReleaseReaderLock();
      }
    }

    public List<StatsPingRecordData> GetRecords(ILogger logger)
    {
      try
      {
        _rwl.AcquireWriterLock(_timeOut);
        var col = _db.GetCollection<StatsPingRecordData>(CollectionName);
        // ToList reads all the results while the lock is still held, so callers get a list they
        // can iterate while saving and deleting records.
        return col.FindAll().ToList();
      }
      catch (System.Exception e)
      {
        logger.Error(e, "Exception fetching stats ping records");
        throw;
      }
      finally
      {
        _rwl.ReleaseWriterLock();
      }
    }

    public void SaveRecord(ILogger logger, StatsPingRecordData statsPingData)
    {
      Guard.NotNull(statsPingData, nameof(statsPingData));
      try
      {
        _rwl.AcquireWriterLock(_timeOut);
        var col = _db.GetCollection<StatsPingRecordData>(CollectionName);
        // Upsert inserts a new PingID or overwrites an existing one, which is how retry counts get
        // updated.
        col.Upsert(statsPingData);
      }
      catch (System.Exception e)
      {
        logger.Error(e, $"Exception saving {nameof(StatsPingRecordData)}");
        throw;
      }
      finally
      {
        _rwl.ReleaseWriterLock();
      }
    }

    public bool DeleteRecord(ILogger logger, string pingId)
    {
      Guard.NotNullOrEmpty(pingId, nameof(pingId));
      try
      {
        _rwl.AcquireWriterLock(_timeOut);
        var col = _db.GetCollection<StatsPingRecordData>(CollectionName);
        // Returns false for an empty collection, an id that is not found, or any exception; it
        // returns true only when a record was removed.
        if (col.Count() == 0)
        {
          logger.Warning($"{nameof(StatsPingRecordData)} Collection {{CollectionName}} is empty", StatsPingRecord.CollectionName);
          return false;
        }

        return col.Delete(pingId);
      }
      catch (System.Exception e)
      {
        logger.Error(e, $"Exception purging {nameof(StatsPingRecordData)} {{MessageId}}", pingId);
        return false;
      }
      finally
      {
        _rwl.ReleaseWriterLock();
      }
    }
  }
}
