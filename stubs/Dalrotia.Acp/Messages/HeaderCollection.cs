// Replaces Dalrotia.Acp.Messages.HeaderCollection of the maker's Dalrotia.Acp library: the named headers of an ACP message.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dalrotia.Acp.Messages
{
    /// <summary>Header names are compared without regard to case; Append replaces an existing value.</summary>
    public class HeaderCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HeaderCollection()
        {
        }

        public HeaderCollection(IEnumerable<KeyValuePair<string, string>> headers)
        {
            if (headers == null)
            {
                return;
            }

            foreach (var header in headers)
            {
                Append(header.Key, header.Value);
            }
        }

        public int Count => _headers.Count;

        public string this[string name] => Get(name);

        public void Append(string name, string value)
        {
            _headers[name] = value;
        }

        public string Get(string name) => name != null && _headers.TryGetValue(name, out var value) ? value : null;

        public bool Contains(string name) => name != null && _headers.ContainsKey(name);

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _headers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
