using System;

namespace Dalrotia.Spotlight.UI.Common.Lifetime
{
    public interface IApplicationLifetime
    {
        /// <summary>
        /// Method to signal to the application looking for exit events that the application
        /// is about to exit.  Because hooking into WM_QueryEndSession is pretty dangerous (Windows places restrictions
        /// on your app being allowed to viewed and you can easily be denied shutdown rights if your process hangs)
        /// we want to warn those that care that we're exiting very soon
        /// </summary>
        event EventHandler BeforeApplicationExit;

        /// <summary>
        /// Method to signal to the application that you wish to keep the application from shutting down for
        /// some processing to be done.  Using this method is very dangerous for anything longer than
        /// a few seconds (Windows tends to make you wait so long then pull the floor out from under you).
        /// </summary>
        /// <returns>Returns null is exit requests are being refused.  Otherwise returns a disposible to
        /// release to allow exiting.</returns>
        IDisposable PreventApplicationExit();
    }
}
