/*
 * Thread-safe list of host streams, each stored with the pipe name read at Add and a ready flag
 * that starts false. SetReady sets the flag, and GetReadyStreams copies the ready streams under
 * the lock so callers can send without holding it. RemoveDisconnected prunes closed streams, and
 * the other queries check connection state under the same lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Communication.PipeRpc
{
    public class ServerStreamCollection
    {
        private readonly object _lockObject = new object();
        private readonly List<(Pipes.INamedPipeHostTextStream stream, string name, bool ready)> _serverStreams = new List<(Pipes.INamedPipeHostTextStream, string, bool)>();

        public void Add(Pipes.INamedPipeHostTextStream stream)
        {
            lock (_lockObject)
            {
                _serverStreams.Add((stream, stream.PipeName, false));
            }
        }

        public void SetReady(Pipes.INamedPipeHostTextStream stream)
        {
            lock (_lockObject)
            {
                // Only a not-yet-ready entry for this stream and name matches, so a second call,
                // or a call for a stream already removed, leaves the list unchanged.
                var index = _serverStreams.IndexOf((stream, stream.PipeName, false));

                if (index != -1)
                    _serverStreams[index] = (stream, stream.PipeName, true);
            }
        }
        
        public void RemoveDisconnected()
        {
            lock (_lockObject)
            {
                // Copied to an array first, because removing items while enumerating the list
                // would throw.
                foreach (var item in _serverStreams.Where(s => !s.stream.IsConnected).ToArray())
                {
                    _serverStreams.Remove(item);
                }
            }
        }
        
        public bool IsAnyConnected()
        {
            lock (_lockObject)
            {
                return _serverStreams.Any(s => s.stream.IsConnected);
            }
        }

        public IEnumerable<Pipes.INamedPipeHostTextStream> GetReadyStreams()
        {
            Pipes.INamedPipeHostTextStream[] result;
            lock (_lockObject)
            {
                result = _serverStreams.Where(s => s.ready).Select(s => s.stream).ToArray();
            }
            return result;
        }

        public bool IsAlreadyConnected(string pipeName)
        {
            lock (_lockObject)
            {
                return _serverStreams.Any(s => s.name == pipeName && s.stream.IsConnected);
            }
        }
    }
}
