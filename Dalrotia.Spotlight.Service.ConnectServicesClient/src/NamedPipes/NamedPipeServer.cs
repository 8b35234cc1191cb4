/*
 * Keeps a pool of named-pipe listeners from a factory, one by default. Start fills the list up to
 * that size. When a listener reports a connection, OnPipeConnected counts listeners still
 * available and adds a new one if too few are waiting, so a client can keep connecting while
 * another is served. When a listener's thread finishes, it is unsubscribed and removed. Close
 * shuts idle listeners and then busy ones. The list is also the lock object for access from
 * callers and listener events.
 */
using Dalrotia.Acp.Endpoints.NamedPipe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes
{
    public class NamedPipeServer : IDisposable
    {
        private readonly List<INamedPipeListener> _listeners = new List<INamedPipeListener>();
        private readonly INamedPipeListenerFactory _listenerFactory;
        private readonly int _maxListeners;

        public NamedPipeServer(INamedPipeListenerFactory listenerFactory) : this(listenerFactory, 1) { }

        /// <summary>
        /// The internal constructor lets the pool size be chosen; the public one fixes it at 1.
        /// </summary>
        internal NamedPipeServer(INamedPipeListenerFactory listenerFactory, int maxListeners)
        {
            _listenerFactory = listenerFactory;
            _maxListeners = maxListeners;
        }

        public void Start()
        {
            lock (_listeners)
            {
                var listenersCount = _listeners.Count;
                // Tops up rather than adds: with a size of 1 and an empty list the loop adds one
                // listener, and with one listener already present it adds none.
                for (var i = listenersCount; i < _maxListeners; ++i)
                {
                    AddNewListener();
                }
            }
        }

        /// <summary>
        /// Closes all the available listeners and then closes the remaining ones,
        /// which are still busy with a connection.
        /// </summary>
        public void Close()
        {
            lock (_listeners)
            {
                var availableListeners = _listeners.Where(l => l.IsAvailable).ToList();
                foreach (var listener in availableListeners)
                {
                    // no client is connected to this listener, we settle for removing it.
                    _listeners.Remove(listener);
                    listener.Close();
                }

                // Busy listeners are closed but stay in the list; they leave it only through
                // RemoveListener when their ThreadFinished event fires.
                foreach (var listener in _listeners)
                {
                    listener.Close();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        private void OnPipeConnected(object sender, EventArgs eventArgs)
        {
            int availableListenersCount;

            lock (_listeners)
            {
                // The listener that just connected no longer counts as available. With the default
                // size of 1 the count is 0, so one replacement is added to wait for the next
                // client.
                availableListenersCount = _listeners.Count(l => l.IsAvailable);
            }

            if (availableListenersCount < _maxListeners)
            {
                // Add a new listener
                AddNewListener();
            }
        }

        private void OnThreadFinished(object sender, EventArgs eventArgs)
        {
            if (sender is INamedPipeListener endedListener)
            {
                RemoveListener(endedListener);
            }
        }

        private void AddNewListener()
        {
            // Handlers are attached before Start so connection and finish events from the new
            // listener reach this server. The listener joins the list only after Start returns.
            var channel = _listenerFactory.CreateListener(true);
            channel.PipeConnected += OnPipeConnected;
            channel.ThreadFinished += OnThreadFinished;
            channel.Start();

            lock (_listeners)
            {
                _listeners.Add(channel);
            }
        }

        private void RemoveListener(INamedPipeListener listener)
        {
            lock (_listeners)
            {
                // Unsubscribing stops a finished listener from triggering further replacements or
                // removals.
                listener.PipeConnected -= OnPipeConnected;
                listener.ThreadFinished -= OnThreadFinished;
                _listeners.Remove(listener);
            }
        }
    }
}
