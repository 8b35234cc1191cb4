namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Single rights are powers of two and combine as flags; AccessTypeAll is read, write and
    /// execute.
    /// </summary>
    public enum AccessControlListRights
    {
        AccessTypeNone = 0,
        AccessTypeRead = 1,
        AccessTypeWrite = 2,
        AccessTypeExecute = 4,
        AccessTypeRename = 8,
        AccessTypeDelete = 16,
        AccessTypeAll = AccessTypeRead | AccessTypeWrite | AccessTypeExecute,
        AccessTypeReadExecute = AccessTypeRead | AccessTypeExecute,
        AccessTypeReadWrite = AccessTypeRead | AccessTypeWrite,
        AccessTypeWriteExecute = AccessTypeWrite | AccessTypeExecute
    }
}
