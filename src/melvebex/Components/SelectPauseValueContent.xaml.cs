/*
 * Offers preset pause strengths plus a custom pause in seconds, and forwards each choice as an
 * event. Each preset button just re-raises its own event with this control as sender. The custom
 * button parses the typed number, rounds it to two decimals and checks that it lies from 0 to 5.
 * It then raises ButtonAddCustomPauseClick with the built pause tag string as sender instead of
 * the control. Bad input opens a tooltip popup, and its Opened handler starts a two-second timer
 * that closes it again.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace melvebex.Components
{
    /// <summary>
    /// Interaction logic for SelectPauseValueContent.xaml
    /// </summary>
    public partial class SelectPauseValueContent : UserControl
    {
        public event EventHandler ButtonPauseExtraWeakClick;
        public event EventHandler ButtonPauseWeakClick;
        public event EventHandler ButtonPauseMediumClick;
        public event EventHandler ButtonPauseStrongClick;
        public event EventHandler ButtonPauseExtraStrongClick;
        public event EventHandler ButtonAddCustomPauseClick;

        private Regex _Regex { get; set; }
        /// <summary>
        /// Matches any run of characters other than digits, '.' and '-'.
        /// </summary>
        private readonly string pattern = @"[^0-9.-]+";
        public SelectPauseValueContent()
        {
            InitializeComponent();
            _Regex = new Regex(pattern);
        }

        private void ButtonPauseExtraWeak_Click(object sender, RoutedEventArgs e)
        {
            ButtonPauseExtraWeakClick?.Invoke(this, e);
        }

        private void ButtonPauseWeak_Click(object sender, RoutedEventArgs e)
        {
            ButtonPauseWeakClick?.Invoke(this, e);
        }

        private void ButtonPauseMedium_Click(object sender, RoutedEventArgs e)
        {
            ButtonPauseMediumClick?.Invoke(this, e);
        }

        private void ButtonPauseStrong_Click(object sender, RoutedEventArgs e)
        {
            ButtonPauseStrongClick?.Invoke(this, e);
        }

        private void ButtonPauseExtraStrong_Click(object sender, RoutedEventArgs e)
        {
            ButtonPauseExtraStrongClick?.Invoke(this, e);
        }

        private void TextBoxPauseValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so keystrokes outside digits, '.'
            // and '-' never reach the box.
            e.Handled = _Regex.IsMatch(e.Text);
        }

        private void ButtonAddCustomPause_Click(object sender, RoutedEventArgs e)
        {
            if (TextBoxPauseValue.Text.Length > 0)
            {
                string pauseString;
                double pauseValue;

                // The box takes only '.' as the decimal separator, so the value is read and
                // written in the invariant culture whatever the user's locale.
                if (!double.TryParse(TextBoxPauseValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed))
                {
                    PopupPauseValueTooltip.IsOpen = true;
                    return;
                }

                // For example, "1.236" becomes 1.24.
                double rounded = Math.Round(parsed, 2);

                pauseString = rounded.ToString("0.00", CultureInfo.InvariantCulture);
                // Re-parsing the formatted text means the range check uses exactly the number that
                // goes into the tag.
                pauseValue = double.Parse(pauseString, CultureInfo.InvariantCulture);

                // "5.004" rounds to 5.00 and passes, while "5.01" or "-1" opens the tooltip
                // instead.
                if (pauseValue < 0 || pauseValue > 5)
                {
                    PopupPauseValueTooltip.IsOpen = true;
                    return;
                }

                // For example, 1.5 yields "[pause 1.50s]".
                string customPause = "[pause " + pauseString + "s]";

                // Subscribers get the tag string as the sender argument, not this control.
                ButtonAddCustomPauseClick?.Invoke(customPause, e);
            }
        }

        private void PopupPauseValueTooltip_Opened(object sender, EventArgs e)
        {
            StartCloseTimer();
        }

        private void StartCloseTimer()
        {
            // A new timer is created each time the popup opens.
            DispatcherTimer timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            // Stopping and detaching makes each timer fire only once and keeps it from closing the
            // popup again later.
            timer.Stop();
            timer.Tick -= Timer_Tick;
            this.PopupPauseValueTooltip.IsOpen = false;
        }
    }
}
