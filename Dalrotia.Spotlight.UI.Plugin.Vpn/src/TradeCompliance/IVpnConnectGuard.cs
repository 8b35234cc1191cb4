/*
 * Takes a connect action, either as a plain delegate or as a task-returning delegate, and runs it
 * under the guard.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance
{
  using System;
  using System.Threading.Tasks;

  internal interface IVpnConnectGuard
  {
    Task GuardAsync(Func<Task> guardedAction);

    void Guard(Action guardedAction);
  }
}
