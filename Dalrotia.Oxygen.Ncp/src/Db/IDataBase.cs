using System;
using LiteDB;

namespace Dalrotia.Oxygen.Ncp.Db
{
    /// <summary>
    /// Wraps a LiteDB database; dispose or close it to release the file.
    /// </summary>
    public interface IDataBase : IDisposable
    {
        /// <summary>
        /// Raised when the database file is found to be corrupt.
        /// </summary>
        event EventHandler<CorruptDbDetectedEventArgs> CorruptDbDetectedEvent;

        /// <summary>
        ///     LiteDB ILiteDatabase interface
        /// </summary>
        ILiteDatabase LiteDatabase { get; }

        /// <summary>
        ///     Gets the database file path
        /// </summary>
        string DbPath { get; }

        /// <summary>
        /// Timeout used for database access.
        /// </summary>
        int TimeOut { get; }

        void Close();
    }
}
