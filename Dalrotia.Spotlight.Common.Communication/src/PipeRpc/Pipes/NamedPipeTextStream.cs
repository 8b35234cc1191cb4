namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Dalrotia.Spotlight.Common.Utils;

    using Serilog;

    /// <summary>
    /// Wraps a <see cref="PipeStream"/> to provide text-based I/O operations.
    /// </summary>
    /// <typeparam name="T">Actual <see cref="NamedPipeServerStream"/> or <see cref="NamedPipeClientStream"/> implementation</typeparam>
    internal abstract class NamedPipeTextStream<T> : INamedPipeTextStream
        where T : PipeStream
    {
        /// <summary>
        /// The reader wraps InnerStream directly and buffers ahead, so no other code should read
        /// from InnerStream.
        /// </summary>
        private readonly StreamReader _reader;
        /// <summary>
        /// This semaphore has a count of 1 and serializes writes only. Reads are not guarded by it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeTextStream{T}"/> class.
        /// </summary>
        /// <param name="pipeName">The name of the named pipe to create.</param>
        /// <param name="stream">The <see cref="PipeStream"/> instance (either <see cref="NamedPipeServerStream"/> or <see cref="NamedPipeClientStream"/>) used for pipe communication.</param>
        /// <param name="logger">A <see cref="ILogger"/> instance used to log information and errors related to the pipe stream operations.</param>
        protected NamedPipeTextStream(string pipeName, T stream, ILogger logger)
        {
            this.InnerStream = stream;
            // UTF-8 must match the encoding used by WriteLineAsync on the other side.
            this._reader = new StreamReader(this.InnerStream, Encoding.UTF8);
            this.PipeName = pipeName;
            this.Logger = logger;
        }

        /// <summary>
        /// The stream state.
        /// </summary>
        public bool IsConnected => this.InnerStream.IsConnected;

        /// <summary>
        /// The pipe's name.
        /// </summary>
        public string PipeName { get; }

        /// <summary>
        /// The pipe stream instance.
        /// </summary>
        protected T InnerStream { get; }

        /// <summary>
        /// The logger instance.
        /// </summary>
        protected ILogger Logger { get; }

        /// <summary>
        /// Reads a line of text without blocking the caller's thread.
        /// </summary>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to observe.</param>
        /// <returns>Represents the task.</returns>
        public Task<string> ReadLineAsync(CancellationToken cancellationToken)
            => this._reader.ReadLineAsync().WithCancellation(cancellationToken);

        /// <summary>
        /// Sends a text message into the pipe stream asynchronously and flushes immediately.
        /// The write semaphore is used to ensure that messages don't interleave within the underlying binary pipe stream.
        /// This method is safe in multithreaded environments and may be called concurrently without corrupting the outgoing message data.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to observe.</param>
        /// <returns>A task representing the asynchronous write operation.</returns>
        /// <exception cref="IOException"> Thrown when an I/O error occurs while writing to the pipe.</exception>
        /// <exception cref="OperationCanceledException"> Thrown when the specified <see cref="CancellationToken"/> is canceled, for example when the stream is closed or the Manager/Sense process shuts down.</exception>
        public async Task WriteLineAsync(string message, CancellationToken cancellationToken)
        {
            // The writer doesn't expose a thread-safe API to ensure that multiple client won't write the pipe at the same time, and this way they would corrupt the message
            // We can further optimize the throughput of multiple concurrent sends with buffering, however it adds a lot of extra complexity to the communication layer, which we have live in production.

            // Relying on the broken TextWriter would cause irreversible corruption on the stream, given we operate on a binary stream.
            // NEVER USE STREAM WRITER!
            byte[] rawMessage = Encoding.UTF8.GetBytes(message?.TrimEnd('\n', '\r') + Environment.NewLine);
            // A null message becomes an empty line. Trailing CR/LF is stripped so exactly one
            // terminator is sent, for example "abc\r\n" is sent as "abc" plus Environment.NewLine.
            // Newlines inside the message are kept and would reach the reader as separate lines.
            await this._semaphore.WithLockAsync(
                async () =>
                {
                    // The write and the flush both run inside the lock, so another writer cannot
                    // slip its bytes in before this message is flushed.
                    await this.InnerStream.WriteAsync(rawMessage, 0, rawMessage.Length, cancellationToken);
                    await this.InnerStream.FlushAsync(cancellationToken);
                });
        }

        /// <summary>
        /// Pauses waiting for all of the data in the pipe to be read by the reading <see cref="PipeStream"/>.
        /// </summary>
        public void WaitForPipeDrain()
        {
            this.InnerStream.WaitForPipeDrain();
        }

        /// <summary>
        /// Dispose the underlying stream.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(obj: this);
        }

        /// <summary>
        /// Releases the resources used by the current instance.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // The stream is disposed before the reader. Disposing the StreamReader also closes the
            // same stream, so the second close must tolerate an already disposed stream.
            this.InnerStream?.Dispose();
            this._reader?.Dispose();
            this._semaphore?.Dispose();
        }
    }
}
