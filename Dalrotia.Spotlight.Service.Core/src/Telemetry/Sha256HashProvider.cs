using System.Security.Cryptography;
using System.Text;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(ISha256HashProvider))]
    internal sealed class Sha256HashProvider : ISha256HashProvider
    {
        public string ComputeHash(string value)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }

                return text.ToString();
            }
        }
    }
}
