/*
 * Validates certificates with a framework chain that checks revocation offline across the entire
 * chain, with a ten-second URL timeout. Build tries again under looser revocation modes when the
 * first attempt fails. After every build it refills ChainCertificates from the chain elements,
 * whether or not validation succeeded.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Common.Crypto
{
    public class X509Chain : IX509Chain
    {
        private readonly System.Security.Cryptography.X509Certificates.X509Chain _chain;

        public X509Chain(bool useMachineContext)
        {
            _chain = new System.Security.Cryptography.X509Certificates.X509Chain(useMachineContext);
            _chain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
            _chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            _chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 10);

            ChainCertificates = new List<IX509Certificate>();
        }

        public List<IX509Certificate> ChainCertificates { get; }

        /// <summary>
        /// Verify a given certificate.
        /// </summary>
        /// <param name="certificate">The certificate to verify.</param>
        /// <param name="verifyTime">The Desired timestamp for verify</param>
        /// <returns>true if verified otherwise false</returns>
        public bool Build(IX509Certificate certificate, DateTime? verifyTime)
        {
            // A null verifyTime means validation happens as of the current UTC time.
            _chain.ChainPolicy.VerificationTime = verifyTime ?? DateTime.UtcNow;
            var build = _chain.Build(certificate.Certificate);

            // The fallback order is Offline, then Online, then NoCheck. NoCheck is tried only when
            // no chain status carries the Revoked flag, so a revoked certificate still fails.
            if (!build)
            {
                _chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                build = _chain.Build(certificate.Certificate);

                if (!build && !Array.Exists(_chain.ChainStatus, s => (s.Status & X509ChainStatusFlags.Revoked) != 0))
                {
                    _chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    build = _chain.Build(certificate.Certificate);
                }

                // The policy persists between calls, so it is put back to Offline for the next
                // Build.
                _chain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
            }

            // The list is cleared first so it holds only the latest build's elements, starting
            // with the end-entity certificate.
            ChainCertificates.Clear();
            var enumerator = _chain.ChainElements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var element = enumerator.Current;
                ChainCertificates.Add(new X509Certificate(element.Certificate));
            }
            return build;
        }
    }
}
