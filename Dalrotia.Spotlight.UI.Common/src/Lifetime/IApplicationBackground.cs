using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Common.Lifetime
{
    /// <summary>
    /// This interface provides the means to block application exiting until long running tasks have finished.
    /// It is typically used on force-close. When the application is shutdown in a graceful manner, all components
    /// should be able to finish their work in 4 seconds. After that the application is killed on force. With this
    /// event one has the oportunity to finish long running tasks before that time comes. Or for as long as they desire in
    /// case the application is shutdown by the operating system (Windows shutdown or log-off).
    /// </summary>
    public interface IApplicationBackground
    {
        /// <summary>
        /// Runs at force-close; it may be awaited past the normal shutdown window.
        /// </summary>
        Task CompleteBackgroundTasks();
    }
}
