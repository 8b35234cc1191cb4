// Replaces Dalrotia.Win.Messaging's pipe channel: one JSON-RPC message a line over a connected pipe, in both directions.
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Win.Messaging
{
    public sealed class Channel : IDisposable
    {
        private readonly PipeStream _pipe;
        private readonly StreamWriter _writer;

        public Channel(PipeStream pipe)
        {
            _pipe = pipe;
            _writer = new StreamWriter(pipe);
        }

        public event Action<Message> Received;

        public event EventHandler Closed;

        public void Start()
        {
            Task.Factory.StartNew(ReadLoop, TaskCreationOptions.LongRunning);
        }

        public void Send(Message message)
        {
            lock (_writer)
            {
                _writer.WriteLine(message.ToString());
                _writer.Flush();
            }
        }

        public void Dispose()
        {
            _pipe.Dispose();
        }

        private void ReadLoop()
        {
            try
            {
                var reader = new StreamReader(_pipe);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    using (var json = new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None })
                    {
                        Received?.Invoke(MessageSerializer.FromJObject(JObject.Load(json)));
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }

            _pipe.Dispose();
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
