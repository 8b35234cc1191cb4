using System;
using System.Security.Cryptography;

namespace Dalrotia.Common.Crypto
{
    /// <summary>
    /// Shares its name with the framework type, so that one is fully qualified below.
    /// </summary>
    public class SHA256 : ISHA256, IDisposable
    {
        private readonly System.Security.Cryptography.SHA256 _sha256;
        private bool _isDisposed;

        public SHA256()
        {
            _sha256 = System.Security.Cryptography.SHA256.Create();
        }

        /// <summary>
        /// A hash for a buffer. The hash can be used to Verify the buffer fot changes.
        /// </summary>
        /// <param name="buffer">The buffer to compute the hash for.</param>
        /// <returns>Byte array of the calculated hash.</returns>
        public byte[] ComputeHash(byte[] buffer)
        {
            return _sha256.ComputeHash(buffer);
        }

        /// <summary>
        /// There is no finalizer here. SuppressFinalize stops a derived finalizer from running
        /// after explicit disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing. ComputeHash after Dispose reaches a disposed hasher.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _sha256.Dispose();
                }

                _isDisposed = true;
            }
        }
    }
}
