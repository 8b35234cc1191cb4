/*
 * Runs synchronous actions on one dedicated named thread, which the constructor starts and sets to
 * STA where possible. Callers queue actions with ExecuteAsync or the blocking Execute. The loop
 * thread drains the queue in batches under a monitor and runs each action, logging any exception.
 * It also installs a SynchronizationContext that posts back into the same queue, so continuations
 * resumed through it run on this thread. Dispose stops new actions from being queued, lets queued
 * ones finish and joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    [ExportEx(typeof(IEventLoop))]
    internal sealed class EventLoop : IEventLoop
    {
        private const string MainLoop = "MainLoop";
        private static readonly ILogger Logger = LoggerFactory.GetLogger<EventLoop>();

        private readonly Queue<System.Action> _actions = new Queue<System.Action>();
        private readonly object _syncObject = new object();

        private readonly Thread _thread;
        private volatile bool _disposing;

        public EventLoop()
            : this(MainLoop)
        {
        }

        public EventLoop(string name)
        {
            _thread = new Thread(Loop) { Name = name };
            // TrySetApartmentState returns false instead of throwing when STA cannot be set,
            // leaving the thread in its default apartment.
            _thread.TrySetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        private int ActionsInQueueCount
        {
            get
            {
                lock (_syncObject)
                {
                    return _actions.Count;
                }
            }
        }

        /// <summary>
        /// Disposes of this instance and waits for all actions in this event loop to be processed.
        /// </summary>
        public void Dispose()
        {
            Logger.Information("Start disposing {0}.", _thread.Name);
            if (_disposing)
            {
                Logger.Information("{0} event loop has already been disposed.", _thread.Name);
                return;
            }

            _disposing = true;

            lock (_syncObject)
            {
                // The flag is set before this lock, and GetActions checks it under the same lock
                // before waiting, so a loop blocked in Monitor.Wait is woken and cannot miss the
                // shutdown.
                Monitor.Pulse(_syncObject);
            }

            // The join is skipped when Dispose runs on the loop thread itself, which would
            // otherwise wait for its own end.
            if (_thread.ThreadState != ThreadState.Unstarted && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }

            Logger.Information("Disposed {0}.", _thread.Name);
        }

        /// <summary>
        /// Executes given action in this event loop. This method returns immediately.
        /// </summary>
        /// <param name="action">action to execute</param>
        public void ExecuteAsync(System.Action action)
        {
            Enqueue(action);
        }

        /// <summary>
        /// Executes given action in this event loop. This method returns when action has been processed by the event loop.
        /// </summary>
        internal void Execute(System.Action action)
        {
            using (var resetEvent = new ManualResetEventSlim(false))
            {
                Enqueue(() =>
                {
                    try
                    {
                        action.Invoke();
                    }
                    finally
                    {
                        resetEvent.Set();
                    }
                });

                // The event is set in finally, so the caller is released even when the action
                // throws; the exception is not rethrown to the caller.
                resetEvent.Wait();
            }
        }

        /// <summary>
        /// Wait until the action queue is not empty and this instance is not disposed, than execute the actions in the queue
        /// </summary>
        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new EventLoopSynchronizationContext(this));
            // The loop keeps running while the instance is live, and during disposal until the
            // queue is empty, so actions queued before Dispose still run.
            while (!_disposing || ActionsInQueueCount > 0)
            {
                var actions = GetActions();
                if (_disposing)
                {
                    Logger.Information("{0} event loop is being disposed. Number of actions in queue: {1}.",
                        _thread.Name, actions.Length);
                }

                ProcessActions(actions);
            }
        }

        private Action[] GetActions()
        {
            Action[] actions;
            lock (_syncObject)
            {
                // The loop waits only when there is nothing to do. After disposal it returns at
                // once, possibly with an empty batch, and the while condition then ends the loop.
                if (!_disposing && _actions.Count == 0)
                {
                    Monitor.Wait(_syncObject);
                }

                // Copying and clearing the whole batch under the lock lets actions run without
                // holding it, so they can enqueue more work.
                actions = _actions.ToArray();
                _actions.Clear();
            }

            return actions;
        }

        private void ProcessActions(IEnumerable<Action> actions)
        {
            foreach (var action in actions)
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Exception on invoking action on thread ({ManagedThreadId}) \"{Name}\"", _thread.ManagedThreadId, _thread.Name);
                }
            }
        }

        private void Enqueue(System.Action action)
        {
            // Once Dispose has begun, new actions are dropped with a warning and never run.
            if (_disposing)
            {
                Logger.Warning("Try to enqueue action to disposed {0} event loop.", _thread.Name);
                return;
            }

            lock (_syncObject)
            {
                _actions.Enqueue(action);
                Monitor.Pulse(_syncObject);
            }
        }

        private sealed class EventLoopSynchronizationContext : SynchronizationContext
        {
            private readonly EventLoop _eventLoop;

            public EventLoopSynchronizationContext(EventLoop eventLoop)
            {
                _eventLoop = eventLoop;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _eventLoop.ExecuteAsync(() => d.Invoke(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // Send blocks until the loop thread has run the callback, while Post only queues
                // it.
                _eventLoop.Execute(() => d.Invoke(state));
            }
        }
    }
}
