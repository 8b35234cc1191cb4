/*
 * A confirmation dialog that binds to itself: its texts come from Translation, with repair or
 * uninstall wording depending on the constructor flag. A one-second timer counts down from 30 and
 * raises PropertyChanged so the No button label updates. On the tick after the count reaches zero,
 * the timer stops and the window closes. Only the Yes button sets Confirmed, and the caller reads
 * Confirmed and TimeoutReached after ShowDialog returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.ComponentModel;
using System.Windows;

namespace Dalrotia.Spotlight.UI.AdministrativeRightsProvider
{
    public partial class EppNotificationWindow : Window, INotifyPropertyChanged
    {
        private readonly bool _isRepair;
        private readonly Translation _translation;
        private readonly Timer _countdownTimer;
        private string _noBtnTextPrefix;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Confirmed { get; private set; }
        /// <summary>
        /// Closing with No or the X button leaves the count above zero, so this is true only after
        /// a timeout.
        /// </summary>
        public bool TimeoutReached => _countdownValue == 0;

        public string TitleText => _isRepair ? _translation.Get("NotificationTitleRepair") : _translation.Get("NotificationTitleUninstall");
        public string DescriptionText => _isRepair ? _translation.Get("NotificationDescriptionRepair") : _translation.Get("NotificationDescriptionUninstall");
        public string ActionHintText => _translation.Get("NotificationActionHint");
        public string YesBtnText => _translation.Get("NotificationYesLabel");
        /// <summary>
        /// The label is the cached prefix plus the count, for example "&lt;prefix&gt; (30)",
        /// dropping by one each second.
        /// </summary>
        public string NoBtnText => $"{_noBtnTextPrefix} ({_countdownValue})";

        /// <summary>
        /// Ticks 1 to 30 bring the count from 30 to 0, and tick 31 closes the window, so the dialog
        /// times out after about 31 seconds.
        /// </summary>
        private int _countdownValue = 30;

        public EppNotificationWindow(bool isRepair)
        {
            InitializeComponent();
            // Setting DataContext to the window itself lets the XAML bind directly to these
            // properties.
            DataContext = this;

            _isRepair = isRepair;
            _translation = new Translation();
            _noBtnTextPrefix = _translation.Get("NotificationNoLabel");

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
            _countdownTimer = new Timer(TimeSpan.FromSeconds(1).TotalMilliseconds);
            _countdownTimer.Elapsed += OnCountdownTimerElapsed;
            _countdownTimer.Start();
        }

        private void OnCountdownTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_countdownValue == 0)
            {
                _countdownTimer.Stop();
                // Close must run on the UI thread, so it is marshalled through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Close();
                });

                return;
            }

            _countdownValue--;

            OnPropertyChanged(nameof(NoBtnText));
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void OnYesBtnClicked(object sender, RoutedEventArgs e)
        {
            // Set before Close so the value is already in place when ShowDialog returns to the
            // caller.
            Confirmed = true;
            Close();
        }

        private void OnNoBtnClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnXBtnClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
