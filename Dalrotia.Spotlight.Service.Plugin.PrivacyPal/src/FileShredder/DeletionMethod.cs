using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.DeletionMethods;
using Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.PseudoRandomGenerators;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    /// <summary>
    /// Base class for overwriting methods
    /// </summary>
    [Serializable]
    public abstract class DeletionMethod
    {
        /// <summary>
        /// Buffer size is 6 MiB (6 × 1048576 bytes). Smaller files get a buffer of exactly their
        /// own size.
        /// </summary>
        private const int DiskOperationUnit = 6291456;

        public delegate void ProgressEventHandler(long fileSize, int totalPasses, int currentPass,
            long remainingData);

        /// <summary>
        /// Performed before every pass to check if the process is canceled
        /// </summary>
        private bool IsCanceled { get; set; }

        /// <summary>
        /// Progress event
        /// </summary>
        public event ProgressEventHandler Progress;

        /// <summary>
        /// All passes of the overwriting method
        /// </summary>
        public abstract DeletionMethodPass[] AllPasses { get; }

        /// <summary>
        /// The corresponding ShredderMethod to easily identify the object
        /// </summary>
        public abstract ShredderMethod ShredderMethod { get; }

        /// <summary>
        /// Get the number of passes only
        /// </summary>
        protected abstract int MethodPasses { get; }

        /// <summary>
        /// Pass function for constant value (fills the buffer with the bytes of value)
        /// This function doesn't copy the whole byte array at runtime, but reads the byte in
        /// the callbackObject param, which is the constant byte that has to be written in the buffer
        /// </summary>
        /// <param name="buffer">A reference to the buffer</param>
        /// <param name="value">An object holding the byte-array (i.e.: for passes with constant data - 0x00, 0xFF, etc)</param>
        public static void WriteConstantBuffer(byte[] buffer, object value)
        {
            byte[] bytesToWrite = (byte[])value;

            for (int i = 0; i < buffer.Length; i++)
            {
                // A short pattern repeats across the buffer. For example, the pattern {0x55, 0xAA}
                // fills the buffer as 55 AA 55 AA and so on.
                buffer[i] = bytesToWrite[i % bytesToWrite.Length];
            }
        }

        /// <summary>
        /// Pass function for pseudo-random data
        /// This function doesn't copy the whole byte array at runtime, but reads user-defined seeded random generator
        /// selected at the right time from the ChosenRndmGen static member of the RndmGenerators.PseudoRandomGenerator class
        /// </summary>
        /// <param name="buffer">A reference to the buffer</param>
        /// <param name="value">An object holding a callback object (i.e.: for passes with random data - 0xA1)</param>
        public static void WriteRandom(byte[] buffer, object value)
        {
            // This registers a default generator when none is selected, but the bytes come from
            // the value that was passed in.
            if (PseudoRandomGenManager.Instance.GetSelectedRndmGen() == null)
            {
                PseudoRandomGen rnd = new RandomCryptoNumberGen();
                PseudoRandomGenManager.Instance.RegisterPseudoRndmGenerators(rnd, true);
            }

            ((PseudoRandomGen)value).NextBytes(buffer);
        }

        /// <summary>
        /// Method that overwrites a stream with the data from the specified overwriting method
        /// </summary>
        /// <param name="stream">A reference to a stream</param>
        /// <param name="deletionLength"> File length in bytes to delete </param>
        /// <param name="psRnmdGen">Pseudo-random generator used for the random data passes</param>
        public void OverwriteWithPasses(Stream stream, long deletionLength, PseudoRandomGen psRnmdGen)
        {
            DeletionMethodPass[] allPasses = AllPasses;
            long startOffset = 0; // from offset, relative to beginning of release buffer
            // Only the shorter of the stream length and the requested length is overwritten. Every
            // pass restarts at offset 0.
            long fileSizeToDelete =  Math.Min(stream.Length - startOffset, deletionLength);

            // buffer larger before to minimize write ops
            var buffer = new byte[Math.Min(DiskOperationUnit, fileSizeToDelete)];

            for (int i = 0; i < MethodPasses; i++)
            {
                if (IsCanceled)
                {
                    break;
                }

                // do not use stream.Position because of throttling
                stream.Seek(startOffset, SeekOrigin.Begin);

                // Starting at buffer.Length forces a refill before the first write of every pass.
                // One buffer is then reused until it is drained.
                int bufferPosition = buffer.Length;
                for (var remainingData = fileSizeToDelete; remainingData > 0;)
                {
                    if (IsCanceled)
                    {
                        break;
                    }

                    // When this is zero, the buffer has been used up and is refilled with this
                    // pass's data.
                    int locatedData =(int) Math.Min(remainingData, buffer.Length - bufferPosition);

                    // manipulate pass data in buffer
                    if (locatedData == 0)
                    {
                        allPasses[i].Execute(buffer, psRnmdGen);
                        bufferPosition = 0;
                    }
                    else
                    {
                        // write buffer data to disk
                        stream.Write(buffer, bufferPosition, locatedData);
                        // Each chunk is flushed so that the pass reaches the stream before the
                        // next pass overwrites it.
                        stream.Flush();

                        remainingData -= locatedData;

                        // Do Progress as often as we can since we do not want the process to appear lagging
                        Progress?.Invoke(fileSizeToDelete, MethodPasses, i, remainingData);
                    }

                }
            }
        }

        /// <summary>
        /// Resets the cancel state on every method by default, though it shouldn't be called if pass is still running
        /// </summary>
        public void Reset()
        {
            IsCanceled = false;
        }
    }

    public static class DeletionMethodFactory
    {
        /// <summary>
        /// These are shared static instances. Progress subscribers and cancel state are shared by
        /// every caller that picks the same method.
        /// </summary>
        private static readonly List<DeletionMethod> Methods = new List<DeletionMethod>
        {
            new BasicRandom(), new Gutmann(), new BeyondDoD_3_7_3(), new VSITR(), new Schneier(), new DoDMethod7P(),
            new DoDMethod3P(), new AFSSI_5020(), new NAVSO_P_5239_26_RLL(), new NAVSO_P_5239_26_MFM(),
            new GOSTP50739(), new Ssd(), new Delete()
        };

        public static DeletionMethod GetSelectedDeletionMethod(ShredderMethod chosen)
        {
            // Returns null when no method matches the chosen value.
            return Methods.FirstOrDefault(m => m.ShredderMethod == chosen);
        }
    }
}
