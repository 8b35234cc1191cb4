/*
 * Connects to a self-hosted connection service, making sure its host process is running before
 * connecting through the base connection service. Connect runs StartHost and then base.Connect
 * inside DoWithRetry. A freshly started host triggers Disconnect before the base connect. A failed
 * launch throws out of Connect uncaught, because DoWithRetry has no catch.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Communication
{
  using System;

  using Dalrotia.Spotlight.Common.Communication.Client;
  using Dalrotia.Spotlight.Common.Communication.Interface;
  using Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes;
  using Dalrotia.Spotlight.Common.Interface.Response;
  using Dalrotia.Spotlight.Common.Utils;
  using Dalrotia.Spotlight.Common.Utils.Timer;

  using DryIocAttributes;

  [ExportEx(typeof(IClientSelfHostedConnectionService))]
  internal class SelfHostedConnectionServiceClient : ClientConnectionService, IClientSelfHostedConnectionService
  {
    private readonly IOpswatSdkHostLauncher _hostLauncher;
    private readonly IDelayAwaiterFactory _delayAwaiterFactory;

    public SelfHostedConnectionServiceClient(
      ISwuCommunicationConfiguration configuration,
      IClientSelfHostedCommunicationService communicationService,
      IConditionAwaiter conditionAwaiter,
      IPipeMonitor pipeMonitor,
      IOpswatSdkHostLauncher hostLauncher,
      IDelayAwaiterFactory delayAwaiterFactory)
      : base(configuration, communicationService, conditionAwaiter, pipeMonitor)
    {
      _hostLauncher = hostLauncher;
      _delayAwaiterFactory = delayAwaiterFactory;
    }

    public override DefaultResponse Connect()
    {
      return this.DoWithRetry(
        () =>
        {
          var hostLauncherResult = StartHost();
          if (hostLauncherResult != HostLauncherResult.Failed)
          {
            return base.Connect();
          }

          return new DefaultResponse { Response = EResponse.Undefined };
        });
    }

    private HostLauncherResult StartHost()
    {
      var hostLauncherResult = _hostLauncher.StartHost();

      if (hostLauncherResult == HostLauncherResult.Started)
      {
        // Drops any existing connection state so that base.Connect builds a fresh connection to
        // the host that was just started.
        Disconnect();
      }

      else if (hostLauncherResult == HostLauncherResult.Failed)
      {
        throw new InvalidOperationException("Failed to start service worker for self-hosted communication service");
      }

      return hostLauncherResult;
    }

    /// <summary>
    /// Calls func once and returns straight away on Success. Any other result enters the loop,
    /// which waits a constant second before each further call. The loop continues only while the
    /// result is PipeConnectionError, and any other response is returned as is. With attempt
    /// starting at 1 and the post-increment check against 10, retries run for attempts 1 through
    /// 10. That makes at most eleven calls and about ten seconds of delay.
    /// </summary>
    private DefaultResponse DoWithRetry(Func<DefaultResponse> func)
    {
      var connectResponse = func();

      if (connectResponse.Response == EResponse.Success)
      {
        return connectResponse;
      }

      const int MaxAttempts = 10;

      int attempt = 1;
      IDelayAwaiter delayAwaiter = _delayAwaiterFactory.CreateConstantDelay(TimeSpan.FromSeconds(1));
      do
      {
        Logger.Warning("Failed to connect to ConnectionServiceHost. Retrying, attempt {Attempt}...", attempt);
        delayAwaiter.Delay();
        connectResponse = func();
        if (connectResponse.Response != EResponse.PipeConnectionError)
        {
          break;
        }
      }
      while (attempt++ < MaxAttempts);

      // Only a pipe error that outlasts every retry is logged as an error; other failures are
      // returned without this log.
      if (connectResponse.Response == EResponse.PipeConnectionError)
      {
        Logger.Error("Failed to connect to ConnectionServiceHost after {MaxAttempts}", MaxAttempts);
      }

      return connectResponse;
    }
  }
}
