/*
 * Checks whether JavaScript runs in a WinForms HtmlDocument. It injects a script that calls the
 * receiver's pingback function and waits for the receiver's PingbackExecuted event. A private
 * workflow object subscribes to that event and starts a three-second timeout. The workflow is
 * created before the script is injected, so a pingback raised while the script runs is not missed.
 * Any failure or timeout yields false.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dalrotia.Common.Guards;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IJavaScriptAvailabilityChecker))]
    public class JavaScriptAvailabilityChecker : IJavaScriptAvailabilityChecker
    {
        private readonly IJavaScriptHelper _javaScriptHelper;
        private readonly ILogger _logger = LoggerFactory.GetLogger<JavaScriptAvailabilityChecker>();

        public JavaScriptAvailabilityChecker(IJavaScriptHelper javaScriptHelper)
        {
            _javaScriptHelper = javaScriptHelper;
        }

        public async Task<bool> CheckAsync(IJavaScriptPingbackReceiver pingbackReceiver, HtmlDocument document)
        {
            // The using block removes the event handler on every path, including exceptions. A
            // second Dispose after GetResultAsync only repeats a removal, which has no effect.
            using (var checkWorkflow = new JavaScriptCheckWorkflow(pingbackReceiver))
            {
                try
                {
                    // False here means the script could not be injected, and the code then returns
                    // without waiting for a pingback.
                    var result = _javaScriptHelper.TryExecutePingbackScript(document, pingbackReceiver.PingbackFunctionName);

                    if (result)
                    {
                        result = await checkWorkflow.GetResultAsync();
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Failed to check JavaScript availability");
                    return false;
                }
            }
        }

        private sealed class JavaScriptCheckWorkflow: IDisposable
        {
            private readonly IJavaScriptPingbackReceiver _javascriptPingbackReceiver;
            private readonly ILogger _logger = LoggerFactory.GetLogger<JavaScriptAvailabilityChecker>();
            /// <summary>
            /// Completed with true by the pingback handler. SetResult may succeed only once per
            /// source, and the handler is detached after the first result is read.
            /// </summary>
            private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
            private readonly TimeSpan _pingbackTimeout = TimeSpan.FromSeconds(3);
            private readonly Task<bool> _task;

            public JavaScriptCheckWorkflow(IJavaScriptPingbackReceiver pingbackReceiver)
            {
                _javascriptPingbackReceiver = Guard.NotNull(pingbackReceiver, nameof(pingbackReceiver));
                _javascriptPingbackReceiver.PingbackExecuted += OnPingbackExecuted;
                // The timeout starts when the workflow is constructed, not when GetResultAsync is
                // awaited. Script injection time therefore counts against the three seconds.
                _task = _taskCompletionSource.Task.OrTimeout(_pingbackTimeout, false);
            }

            public async Task<bool> GetResultAsync()
            {
                var result = await _task;

                Dispose();

                // A false result is treated as the pingback not having arrived within the timeout.
                if (result == false)
                {
                    _logger.Warning("Pingback was not called after {Timeout} milliseconds. JavaScript is disabled or failed to run.",
                        (int)_pingbackTimeout.TotalMilliseconds);
                }

                return result;
            }

            public void Dispose()
            {
                _javascriptPingbackReceiver.PingbackExecuted -= OnPingbackExecuted;
            }

            private void OnPingbackExecuted(object sender, EventArgs e)
            {
                _taskCompletionSource.SetResult(true);
            }
        }
    }
}
