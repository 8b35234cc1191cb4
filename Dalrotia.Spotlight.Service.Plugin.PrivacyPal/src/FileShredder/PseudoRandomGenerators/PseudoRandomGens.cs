/*
 * Defines the base for the byte sources used when shredding, plus one implementation backed by
 * RNGCryptoServiceProvider. Subclasses supply only an identifier, a name and NextBytes. The shared
 * helpers Next, ranged Next and IsPrime build on that. Next draws its bytes from the generator
 * currently selected in PseudoRandomGenManager, not from the instance it is called on.
 */
using System;
using System.Security.Cryptography;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.PseudoRandomGenerators
{
    public abstract class PseudoRandomGen
    {
        #region Interface
        protected PseudoRandomGen() { }
        /// <summary>
        /// Specific pseudo random generator GUID
        /// </summary>
        public abstract Guid PseudoRNDMGenGuid { get; }

        /// <summary>
        /// Pseudo random generator name
        /// </summary>
        public abstract string PseudoRandomGenName { get; }

        /// <summary>
        /// Generates a pseudo random buffer
        /// </summary>
        /// <param name="buffer">Buffer to receive generated random bytes.</param>
        public abstract void NextBytes(byte[] buffer);
        #endregion
        #region Conveniance methods for implementers
        public int Next()
        {
            var nextRndmValue = 0;
            var temporalBuffer = new byte[4];

            var selectedRndmGen = PseudoRandomGenManager.Instance.GetSelectedRndmGen();
            selectedRndmGen.NextBytes(temporalBuffer);

            try
            {
                var size = BitConverter.ToInt32(temporalBuffer, 0);
                // The result stays 0 when the four bytes decode to int.MaxValue or int.MinValue.
                // Excluding int.MinValue keeps Math.Abs from throwing OverflowException, so
                // results lie from 0 to int.MaxValue - 1.
                if ((size < int.MaxValue) && (size > int.MinValue))
                {
                    nextRndmValue = Math.Abs(BitConverter.ToInt32(temporalBuffer, 0));
                }
            }
            catch (Exception) {/*conversion error. Return 0*/}

            return nextRndmValue;
        }

        public int Next(int minValue, int maxValue)
        {
            // Equal bounds return minValue at once, without drawing a random value.
            if ((maxValue - minValue) == 0)
                return minValue;

            // Scales Next() into the range. With minValue 10, maxValue 20 and Next() at half of
            // int.MaxValue, this gives 10 + 5 = 15. The clamps below keep the result within both
            // bounds.
            var nextRndmValue = minValue + (int)Math.Abs(((double)Next() / int.MaxValue) * (maxValue - minValue));

            if (nextRndmValue > maxValue)
                nextRndmValue = maxValue;
            if (nextRndmValue < minValue)
                nextRndmValue = minValue;

            return nextRndmValue;
        }

        /*This function returns true if pNumber is prime, false otherwise*/
        public bool IsPrime(int pNumber)
        {
            // even number test
            if ((pNumber & 1) == 0)
            {
                // Even inputs are decided here: only 2 is prime.
                return pNumber == 2 ? true : false;
            }

            // Tries odd divisors from 3 up to the square root; 15 stops at 3 and 49 stops at 7.
            for (var i = 3; (i * i) <= pNumber; i += 2)
            {
                if ((pNumber % i) == 0)
                    return false;
            }
            // 1 passes the loop untested, so it is handled here as not prime.
            return pNumber == 1 ? false : true;
        }
        #endregion
    }
    #region Pseudo Random Generators
    /// <summary>
    /// Implements a pseudo number generator using the RNGCryptoServiceProvider.
    /// </summary>
    public sealed class RandomCryptoNumberGen : PseudoRandomGen, IDisposable
    {
        private Guid _rngCryptoGuid;
        readonly RNGCryptoServiceProvider _randomProvider = new RNGCryptoServiceProvider();

        #region Interface override

        public override Guid PseudoRNDMGenGuid
        {
            get
            {
                // The identifier is created on first read and then kept. It is stable for one
                // instance but differs between instances.
                if (_rngCryptoGuid == Guid.Empty)
                {
                    _rngCryptoGuid = Guid.NewGuid();
                }
                return _rngCryptoGuid;
            }
        }

        public override string PseudoRandomGenName => "RNGCryptoServiceProvider";

        /// <summary>
        /// Fills the whole buffer with cryptographically strong bytes.
        /// </summary>
        public override void NextBytes(byte[] buffer)
        {
            _randomProvider.GetBytes(buffer);
        }

        /// <summary>
        /// Releases the provider owned by this instance.
        /// </summary>
        public void Dispose()
        {
            _randomProvider.Dispose();
        }

        #endregion
    }
    #endregion
}
