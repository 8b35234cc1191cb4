/*
 * Declares the shredding backend contract and its progress delegate: InitDeletionMethod precedes
 * shredding, Finish releases the methods, and RenameNameToOriginal undoes the last random rename.
 */
using System;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.PrivacyPal.FileShredder.Backend
{
    public delegate void FileShredderBackendProgressEventHandler(object sender, FileShredderBackendProgressEventArgs e);

    public interface IFileShredderBackend
    {
        void InitDeletionMethod(ShredderMethod shredderMethod);
        void Cancel();
        void Finish();
        void ShredFile(string path);

        void ShredDirectory(string path);
        void RenameNameToOriginal(string originalFileName, bool isFile);
        event FileShredderBackendProgressEventHandler Progress;
    }
}
