// Replaces the extension methods of Dalrotia.Acp.Extensions in the maker's Dalrotia.Acp library (status codes, ACP type names, pipe text).
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Dalrotia.Acp.Extensions
{
    public static class HttpStatusCodeExtensions
    {
        /// <summary>True for 2xx.</summary>
        public static bool IsSuccess(this HttpStatusCode statusCode) => (int)statusCode >= 200 && (int)statusCode <= 299;
    }

    public static class TypeExtensions
    {
        /// <summary>
        /// The JSON:API type name of a resource class: the Name of its DataContract attribute when it sets
        /// one (for example "app-instances"), otherwise the class name in kebab case ("OpenActionData" gives
        /// "open-action-data").
        /// </summary>
        public static string GetAcpTypeName(this Type type)
        {
            var contract = type.GetCustomAttribute<DataContractAttribute>(false);
            if (!string.IsNullOrEmpty(contract?.Name))
            {
                return contract.Name;
            }

            var name = type.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
            {
                name = name.Substring(0, tick);
            }

            var builder = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || i + 1 < name.Length && char.IsLower(name[i + 1])))
                {
                    builder.Append('-');
                }

                builder.Append(char.ToLowerInvariant(c));
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Text messages over a pipe, UTF-8. In message transmission mode one message is one pipe message; in byte
    /// mode each message is sent as a 4-byte little-endian length followed by its bytes.
    /// </summary>
    public static class PipeStreamExtensions
    {
        private const int MaxMessageLength = 64 * 1024 * 1024;

        /// <summary>Reads one message; null when the other end has closed the pipe.</summary>
        public static string ReadText(this PipeStream stream)
        {
            if (stream.TransmissionMode == PipeTransmissionMode.Message && stream.ReadMode == PipeTransmissionMode.Message)
            {
                using (var buffer = new MemoryStream())
                {
                    var chunk = new byte[4096];
                    do
                    {
                        var read = stream.Read(chunk, 0, chunk.Length);
                        if (read == 0)
                        {
                            return buffer.Length == 0 ? null : Encoding.UTF8.GetString(buffer.ToArray());
                        }

                        buffer.Write(chunk, 0, read);
                    }
                    while (!stream.IsMessageComplete);

                    return Encoding.UTF8.GetString(buffer.ToArray());
                }
            }

            var header = ReadExactly(stream, 4);
            if (header == null)
            {
                return null;
            }

            var length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > MaxMessageLength)
            {
                throw new InvalidDataException($"Invalid message length {length}");
            }

            var body = length == 0 ? new byte[0] : ReadExactly(stream, length);
            if (body == null)
            {
                throw new EndOfStreamException("The pipe closed in the middle of a message");
            }

            return Encoding.UTF8.GetString(body);
        }

        /// <summary>Writes one message and flushes it.</summary>
        public static void WriteMessage(this PipeStream stream, string text)
        {
            var body = Encoding.UTF8.GetBytes(text ?? string.Empty);
            if (stream.TransmissionMode == PipeTransmissionMode.Message)
            {
                stream.Write(body, 0, body.Length);
            }
            else
            {
                var frame = BitConverter.GetBytes(body.Length).Concat(body).ToArray();
                stream.Write(frame, 0, frame.Length);
            }

            stream.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    return null;
                }

                offset += read;
            }

            return buffer;
        }
    }
}
