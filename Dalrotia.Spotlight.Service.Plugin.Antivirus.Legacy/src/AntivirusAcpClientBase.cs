/*
 * Wraps an ACP message broker so derived clients can send requests either fire-and-forget or
 * blocking, logging each request and response at verbose level. Both paths hand the caller's
 * optional handler to the broker's callback. The blocking path sets an event only after the
 * handler has run, so callers can read values the handler wrote once the call returns.
 */
using System.Threading;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  public class AntivirusAcpClientBase
  {
    private readonly IAcpMessageBroker _acpMessageBroker;
    private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusAcpClientBase>();

    public AntivirusAcpClientBase(IAcpMessageBroker acpMessageBroker)
    {
      _acpMessageBroker = acpMessageBroker;
    }

    /// <summary>
    /// Returns right after dispatch; the handler, if any, runs whenever the broker calls back.
    /// </summary>
    protected void DispatchRequestAsync(Request request, ResponseHandler responseHandler)
    {
      _logger.Verbose("Dispatching Acp request async: {Request}", request);

      _acpMessageBroker.DispatchRequest(request, response =>
      {
        _logger.Verbose("Acp request response: {Response}", response);

        responseHandler?.Invoke(response);
      });
    }

    protected void DispatchRequestSync(Request request, ResponseHandler responseHandler)
    {
      _logger.Verbose("Dispatching Acp request sync: {Request}", request);

      using (var responseEvent = new ManualResetEvent(false))
      {
        _acpMessageBroker.DispatchRequest(request, response =>
        {
          _logger.Verbose("Acp request response: {Response}", response);

          responseHandler?.Invoke(response);

          responseEvent.Set();
        });

        // Blocks the calling thread until the callback has run the handler and set the event.
        responseEvent.WaitOne();
      }
    }
  }
}
