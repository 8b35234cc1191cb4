/*
 * Real-time protection access rights as single-bit values that are meant to be OR-ed together; the
 * composite members are such combinations, e.g. ReadWrite = 1 | 2 = 3.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
    public enum AccessControlListRights
    {
        AccessTypeNone = 0,
        AccessTypeRead = 1,
        AccessTypeWrite = 2,
        AccessTypeExecute = 4,
        AccessTypeRename = 8,
        AccessTypeDelete = 16,
        /// <summary>
        /// AccessTypeAll covers only Read, Write and Execute (1 | 2 | 4 = 7), so Rename (8) and
        /// Delete (16) fall outside it.
        /// </summary>
        AccessTypeAll = AccessTypeRead | AccessTypeWrite | AccessTypeExecute,
        AccessTypeReadExecute = AccessTypeRead | AccessTypeExecute,
        AccessTypeReadWrite = AccessTypeRead | AccessTypeWrite,
        AccessTypeWriteExecute = AccessTypeWrite | AccessTypeExecute,
        Read = AccessTypeRead,
        All = AccessTypeAll
    }
}
