// Replaces MessageRpc.Net's RemoteException: an error thrown by the service end, carried back to the caller.
using System;

namespace MessageRpc.Net
{
    public class RemoteException : Exception
    {
        public RemoteException(string message) : base(message)
        {
        }
    }
}
