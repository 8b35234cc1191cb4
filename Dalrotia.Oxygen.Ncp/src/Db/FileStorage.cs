/*
 * Describes one stored file for LiteDB. FileId is the document key, while Data and Payload hold
 * content only in memory and are left out of the stored document.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using DryIocAttributes;

namespace Dalrotia.Oxygen.Ncp.Db
{
    /// <summary>
    /// This entity used to store any file.
    /// </summary>
    [Serializable]
    [ExportEx(typeof(IFileStorage), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
    public class FileStorage : IFileStorage
    {
        /// <summary>
        /// Because of BsonIgnore, this is null on any object read back from the database until a
        /// caller fills it.
        /// </summary>
        [BsonIgnore]
        public byte[] Data { get; set; }

        [BsonIgnore]
        public IReadOnlyList<(string Name, byte[] Content)> Payload { get; set; }

        [BsonId]
        public string FileId { get; set; }

        public string LocalFileName { get; set; }

        public string Name { get; set; }
        public int Version { get; set; }

        public string Uri { get; set; }

        public int ContentLength { get; set; }

        public string ContentDigest { get; set; }

        public string ContentType { get; set; }

        public DateTimeOffset ContentDate { get; set; }
    }
}
