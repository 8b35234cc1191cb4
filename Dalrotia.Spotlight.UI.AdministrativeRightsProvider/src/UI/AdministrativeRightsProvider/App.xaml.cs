/*
 * Turns startup into a one-shot run: it restricts DLL loading, then shows the confirmation dialog
 * only when "sdk.secureuninstall" is among the arguments. Every path ends with Environment.Exit,
 * and the exit code tells the caller the result.
 */
using System;
using System.Linq;

using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.UI.AdministrativeRightsProvider 
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application 
    {
        private const string EppNotificationParam = "sdk.secureuninstall";
        private const string EppRepairIndicatorParam = "repair";

        protected override void OnStartup(System.Windows.StartupEventArgs e) 
        {
            base.OnStartup(e);

            // Runs before the dialog is created, so any DLL loaded from here on uses the
            // restricted search path.
            DllHijackPreventionHelper.PreventDllHijacking();
            
            // string[].Contains compares whole arguments exactly and is case-sensitive.
            if (e.Args.Contains(EppNotificationParam))
            {
                var notification = new EppNotificationWindow(e.Args.Contains(EppRepairIndicatorParam));
                notification.ShowDialog();

                if (!notification.Confirmed)
                {
                    // Gives 1460 when the countdown ran out and 15608 when the user chose No or
                    // closed the window.
                    Environment.Exit(notification.TimeoutReached ? 1460 : 15608);
                    return;
                }
            }

            Environment.Exit(0);
        }
    }
}
