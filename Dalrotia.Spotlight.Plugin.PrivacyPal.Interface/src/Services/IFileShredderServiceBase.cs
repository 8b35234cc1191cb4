using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services
{
    /// <summary>
    /// Definition of a file shredder delegate
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An object that contains event data.</param>
    public delegate void ProgressEventHandler(object sender, FileShredderProgressEventArgs e);

    /// <summary>
    /// Definition of a file shredder delegate
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">An object that contains event data.</param>
    public delegate void FinishedEventHandler(object sender, FileShredderFinishedEventArgs e);

    /// <summary>
    /// Service to shred files.
    /// </summary>
    public interface IFileShredderServiceBase
    {
        /// <summary>
        /// Idicates the shredder progress.
        /// </summary>
        event ProgressEventHandler ShredProgress;

        /// <summary>
        /// Occurs when shred process is finished.
        /// </summary>
        event FinishedEventHandler ShredFinished;

        /// <summary>
        /// Shreds a file
        /// </summary>
        /// <param name="args">The argument.</param>
        /// <returns>DefaultResponse</returns>
        DefaultResponse Shred(FileShredderArgs args);
    }
}
