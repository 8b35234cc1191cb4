/*
 * Declares the shredding service contract. Init takes the method and a total byte count, ShredFile
 * and ShredFolder return the path with a DeletionError result, Trim takes drive letters, and
 * progress arrives through OnProgress.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder
{
    public enum SafetyMode
    {
        Basic,
        Military
    }

    public struct ShreddingResultEntry
    {
        public string Path;
        public DeletionError Result;
    }

    public interface IShredderImplementation
    {
        event EventHandler<FileShredderProgressEventArgs> OnProgress;

        ShreddingResultEntry ShredFolder(string path, bool deleteHidden, int sessionId);
        ShreddingResultEntry ShredFile(string path, bool deleteHidden, int sessionId);

        void Trim(IEnumerable<char> trimDrives);
        void Init(ShredderMethod method, long accumulatedSize);
        void Cancel();
        void Finish();
    }
}
