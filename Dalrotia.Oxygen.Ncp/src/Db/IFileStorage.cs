/*
 * Describes one stored file: its bytes, identity, version, source location and content metadata.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Oxygen.Ncp.Db
{
    public interface IFileStorage
    {
        byte[] Data { get; set; }
        /// <summary>
        /// Payload pairs each entry's name with its bytes as a named tuple.
        /// </summary>
        IReadOnlyList<(string Name, byte[] Content)> Payload { get; set; }
        string FileId { get; set; }
        string LocalFileName { get; set; }
        string Name { get; set; }
        int Version { get; set; }
        string Uri { get; set; }
        int ContentLength { get; set; }
        string ContentDigest { get; set; }
        DateTimeOffset ContentDate { get; set; }
    }
}
