/*
 * Signals across processes that the after-install page has been shown, by setting a named
 * manual-reset event under a fixed name. Failures are logged as warnings and never thrown to the
 * caller.
 */
using System;
using System.Threading;
using DryIocAttributes;
using System.ComponentModel.Composition;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Helper
{
    [Export(typeof(IAfterInstallPageIsShownIndicator))]
    public class AfterInstallPageIsShownIndicator : IAfterInstallPageIsShownIndicator
    {
        private const string SpotlightAfterInstallPageIsShownEventName = "Dalrotia.Spotlight.AfterInstallPageIsShown";

        public void Set()
        {
            try
            {
                // Opens the event with this name, or creates it unsignaled if none exists. Because
                // it is manual-reset, it stays set for other holders of the name until someone
                // resets it.
                using (var spotlightAfterInstallPageIsShownEvent = new EventWaitHandle(false, EventResetMode.ManualReset, SpotlightAfterInstallPageIsShownEventName))
                {
                    spotlightAfterInstallPageIsShownEvent.Set();
                }
            }
            catch (Exception e)
            {
                LoggerFactory.GetLogger<AfterInstallPageIsShownIndicator>().Warning("Unable to set spotlight after install page shown event: {Message}", e.Message);
            }
        }
    }
}
