/*
 * Supplies the dashboard's connection-state bindings: status flags, title and command text, a
 * command style and a command. ExecuteFeed emits an ActionDescriptor naming the action to run.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Input;

  internal interface IStateViewModel : INotifyPropertyChanged, IDisposable
  {
    bool IsConnected { get; }

    bool IsUpgradeLinkShown { get; }

    bool HasError { get; }

    string TitleText { get; }

    string CommandText { get; }

    Style CommandStyle { get; }

    ICommand Command { get; }

    IObservable<ActionDescriptor> ExecuteFeed { get; }
  }
}
