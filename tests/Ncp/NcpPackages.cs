using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Dalrotia.Common.Crypto;
using Newtonsoft.Json;

namespace Spotlight.Tests.Ncp
{
    /// <summary>
    /// Packs files the way the message server delivers them: each file AES-encrypted with the key
    /// derived from password and salt, plus a signature.fs token listing each file's SHA-256.
    /// </summary>
    internal static class NcpPackages
    {
        public static byte[] Build(string password, string salt, params (string Name, string Content)[] files) =>
            Pack(password, salt, files, files, true);

        /// <summary>Packs files, with the signature listing the digests of signed instead.</summary>
        public static byte[] Pack(string password, string salt, (string Name, string Content)[] files, (string Name, string Content)[] signed, bool withSignature)
        {
            var crypto = new CryptoFactory();
            var key = crypto.CreatePBKDF2().GenerateKey(password, salt, 1000, 16);
            var aes = crypto.CreateAesCryptoService();
            var digests = new Dictionary<string, string>();

            using (var stream = new MemoryStream())
            {
                using (var zip = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var (name, content) in files)
                    {
                        Add(zip, name, aes.Encrypt(Encoding.UTF8.GetBytes(content), key));
                    }

                    foreach (var (name, content) in signed)
                    {
                        using (var sha = System.Security.Cryptography.SHA256.Create())
                        {
                            digests[name] = Base64Url(sha.ComputeHash(Encoding.UTF8.GetBytes(content)));
                        }
                    }

                    var token = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"RS256\"}")) + "." +
                                Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(digests))) + ".c2lnbmF0dXJl";
                    if (withSignature)
                    {
                        Add(zip, "signature.fs", Encoding.UTF8.GetBytes(token));
                    }
                }

                return stream.ToArray();
            }
        }

        /// <summary>Upper-case hex SHA-256, as the manifest gives a download's digest.</summary>
        public static string Digest(byte[] content)
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var hex = new StringBuilder();
                foreach (var b in sha.ComputeHash(content))
                {
                    hex.Append(b.ToString("X2"));
                }

                return hex.ToString();
            }
        }

        private static void Add(System.IO.Compression.ZipArchive zip, string name, byte[] bytes)
        {
            using (var entry = zip.CreateEntry(name).Open())
            {
                entry.Write(bytes, 0, bytes.Length);
            }
        }

        private static string Base64Url(byte[] bytes) =>
            System.Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
