/*
 * Holds the used and limit traffic texts and the brushes that color them, all settable and
 * change-notifying for binding.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
  using System;
  using System.ComponentModel;
  using System.Windows.Media;

  internal interface ITrafficViewModel : INotifyPropertyChanged, IDisposable
  {
    string UsedText { get; set; }

    string LimitText { get; set; }

    SolidColorBrush UsedTextForeground { get; set; }

    SolidColorBrush LimitTextForeground { get; set; }
  }
}
