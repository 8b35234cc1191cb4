// Replaces INamedPipeListener, INamedPipeListenerFactory, IAcpNamedPipeListenerFactory and NamedPipeListener of the maker's Dalrotia.Acp library.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Dalrotia.Acp.Endpoints.NamedPipe
{
    /// <summary>One server instance of a pipe: waits for one client on its own thread and serves it.</summary>
    public interface INamedPipeListener
    {
        /// <summary>Raised on the listener's thread once a client has connected.</summary>
        event EventHandler PipeConnected;

        /// <summary>Raised when the listener's thread ends (client gone or listener closed).</summary>
        event EventHandler ThreadFinished;

        /// <summary>True while no client is connected yet.</summary>
        bool IsAvailable { get; }

        void Start();

        void Close();
    }

    public interface INamedPipeListenerFactory
    {
        /// <param name="closeNamedpipe">True, from every caller: the listener ends when its client goes.</param>
        INamedPipeListener CreateListener(bool closeNamedpipe);
    }

    /// <summary>The factory of listeners for the ACP message broker's pipe.</summary>
    public interface IAcpNamedPipeListenerFactory : INamedPipeListenerFactory
    {
    }

    /// <summary>
    /// Runs a thread that waits for a client, raises PipeConnected, then calls ProcessMessages for as long as the
    /// client stays connected and the listener is open; the stream is released when the thread ends.
    /// </summary>
    public abstract class NamedPipeListener : INamedPipeListener
    {
        private readonly CancellationTokenSource _closing = new CancellationTokenSource();
        private Thread _thread;
        private volatile bool _isAvailable = true;

        protected NamedPipeListener(NamedPipeServerStream pipeServerStream)
        {
            PipeServerStream = pipeServerStream ?? throw new ArgumentNullException(nameof(pipeServerStream));
        }

        public event EventHandler PipeConnected;

        public event EventHandler ThreadFinished;

        public bool IsAvailable => _isAvailable;

        protected NamedPipeServerStream PipeServerStream { get; }

        protected bool IsClosing => _closing.IsCancellationRequested;

        public void Start()
        {
            if (_thread != null)
            {
                return;
            }

            _thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
            _thread.Start();
        }

        public virtual void Close()
        {
            if (_closing.IsCancellationRequested)
            {
                return;
            }

            _closing.Cancel();
            try
            {
                PipeServerStream.Dispose();
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Closing pipe listener: {0}", e.Message);
            }
        }

        /// <summary>Serves the connected client; called again while the client stays connected.</summary>
        protected abstract void ProcessMessages();

        /// <summary>Called on the listener's thread after a client connected, before the first ProcessMessages.</summary>
        protected virtual bool OnClientConnected() => true;

        /// <summary>Called on the listener's thread when the client has gone.</summary>
        protected virtual void OnClientDisconnected()
        {
        }

        private void Run()
        {
            try
            {
                if (WaitForClient())
                {
                    _isAvailable = false;
                    PipeConnected?.Invoke(this, EventArgs.Empty);
                    try
                    {
                        if (OnClientConnected())
                        {
                            while (!IsClosing && PipeServerStream.IsConnected)
                            {
                                ProcessMessages();
                            }
                        }
                    }
                    finally
                    {
                        OnClientDisconnected();
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is OperationCanceledException || e is InvalidOperationException)
            {
                if (!IsClosing)
                {
                    Trace.TraceWarning("Pipe listener stopped: {0}", e.Message);
                }
            }
            finally
            {
                _isAvailable = false;
                try
                {
                    PipeServerStream.Dispose();
                }
                catch (Exception)
                {
                    // The stream is being released after an error; nothing more can be done with it.
                }

                ThreadFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool WaitForClient()
        {
            var wait = PipeServerStream.WaitForConnectionAsync(_closing.Token);
            try
            {
                wait.Wait(_closing.Token);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (AggregateException e) when (e.InnerException != null)
            {
                if (IsClosing)
                {
                    return false;
                }

                throw e.InnerException;
            }

            return !IsClosing;
        }
    }
}
