/*
 * A modal WPF dialog that lets the user pick which copied settings (voice, voice style, pitch,
 * speed) to apply to a project, and exposes VoiceName, VoiceStyle, Pitch and Rate with change
 * notification for bindings. The window is its own DataContext, and it wires its checkbox handlers
 * only once it has loaded. Those handlers keep the "all settings" box in step with the four
 * individual boxes and keep the apply button enabled only while at least one box is checked. Only
 * the apply button closes with DialogResult true; the close button and Escape close with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melvebex.Dialogs
{
    /// <summary>
    /// Interaction logic for ApplyCopiedSettingsDialog.xaml
    /// </summary>
    public partial class ApplyCopiedSettingsDialog : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public ApplyCopiedSettingsDialog()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this window's own properties, so they pick up
            // the PropertyChanged events raised below.
            this.DataContext = this;
            // Subscribing on Loaded means any IsChecked changes made while the window is built and
            // initialised do not run the sync logic.
            this.Loaded += ApplyCopiedSettingsDialog_Loaded;
        }

        private void ApplyCopiedSettingsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // One handler serves both Checked and Unchecked; each handler reads IsChecked to tell
            // which change happened.
            CheckBoxAllSettings.Checked += CheckBoxAllSettings_Checked;
            CheckBoxAllSettings.Unchecked += CheckBoxAllSettings_Checked;

            CheckBoxVoice.Checked += CheckBoxVoice_Checked;
            CheckBoxVoice.Unchecked += CheckBoxVoice_Checked;

            CheckBoxVoiceStyle.Checked += CheckBoxVoiceStyle_Checked;
            CheckBoxVoiceStyle.Unchecked += CheckBoxVoiceStyle_Checked;

            CheckBoxPitch.Checked += CheckBoxPitch_Checked;
            CheckBoxPitch.Unchecked += CheckBoxPitch_Checked;

            CheckBoxSpeed.Checked += CheckBoxSpeed_Checked;
            CheckBoxSpeed.Unchecked += CheckBoxSpeed_Checked;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        private void ButtonApplyToProject_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow(true);
        }

        /// <summary>
        /// Window.GetWindow(this) resolves to this window. WPF only allows DialogResult to be set
        /// on a window opened with ShowDialog and throws otherwise; the caller reads the true or
        /// false value returned by ShowDialog.
        /// </summary>
        private void CloseWindow(bool dialogResult)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = dialogResult;
                window.Close();
            }
        }
        
        
        #region Support Methods

        /// <summary>
        /// Setting the four boxes runs each of their own handlers in turn. On check, the last of
        /// them sees the other three checked and calls SelectCheckBoxAllSettings(true), which
        /// changes nothing further. On uncheck, each child handler clears this box again with its
        /// handler detached, and the last one sees all boxes false.
        /// </summary>
        private void CheckBoxAllSettings_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxAllSettings.IsChecked == true)
            {
                CheckBoxVoice.IsChecked = true;
                CheckBoxVoiceStyle.IsChecked = true;
                CheckBoxSpeed.IsChecked = true;
                CheckBoxPitch.IsChecked = true;

                ButtonApplyToProject.IsEnabled = true;
            }
            else
            {
                CheckBoxVoice.IsChecked = false;
                CheckBoxVoiceStyle.IsChecked = false;
                CheckBoxSpeed.IsChecked = false;
                CheckBoxPitch.IsChecked = false;

                ButtonApplyToProject.IsEnabled = false;
            }
        }

        /// <summary>
        /// Example: with Style, Speed and Pitch checked, unchecking Voice clears "all settings" but
        /// leaves the button enabled. Checking Voice again re-checks "all settings" and enables the
        /// button. The three handlers below follow the same pattern for their own box.
        /// </summary>
        private void CheckBoxVoice_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxVoice.IsChecked == false)
            {
                SelectCheckBoxAllSettings(false);

                if (CheckBoxVoiceStyle.IsChecked == false
                && CheckBoxSpeed.IsChecked == false
                && CheckBoxPitch.IsChecked == false)
                {
                    ButtonApplyToProject.IsEnabled = false;
                }
            }
            else
            {
                if (CheckBoxVoiceStyle.IsChecked == true
                && CheckBoxSpeed.IsChecked == true
                && CheckBoxPitch.IsChecked == true)
                {
                    SelectCheckBoxAllSettings(true);
                }

                ButtonApplyToProject.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same rules as the voice handler, applied to the voice style box against the other three.
        /// </summary>
        private void CheckBoxVoiceStyle_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxVoiceStyle.IsChecked == false)
            {
                SelectCheckBoxAllSettings(false);

                if (CheckBoxVoice.IsChecked == false
                && CheckBoxSpeed.IsChecked == false
                && CheckBoxPitch.IsChecked == false)
                {
                    ButtonApplyToProject.IsEnabled = false;
                }
            }
            else
            {
                if (CheckBoxVoice.IsChecked == true
                && CheckBoxSpeed.IsChecked == true
                && CheckBoxPitch.IsChecked == true)
                {
                    SelectCheckBoxAllSettings(true);
                }

                ButtonApplyToProject.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same rules as the voice handler, applied to the speed box against the other three.
        /// </summary>
        private void CheckBoxSpeed_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxSpeed.IsChecked == false)
            {
                SelectCheckBoxAllSettings(false);

                if (CheckBoxVoice.IsChecked == false
                && CheckBoxVoiceStyle.IsChecked == false
                && CheckBoxPitch.IsChecked == false)
                {
                    ButtonApplyToProject.IsEnabled = false;
                }
            }
            else
            {
                if (CheckBoxVoice.IsChecked == true
                && CheckBoxVoiceStyle.IsChecked == true
                && CheckBoxPitch.IsChecked == true)
                {
                    SelectCheckBoxAllSettings(true);
                }

                ButtonApplyToProject.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same rules as the voice handler, applied to the pitch box against the other three.
        /// </summary>
        private void CheckBoxPitch_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxPitch.IsChecked == false)
            {
                SelectCheckBoxAllSettings(false);

                if (CheckBoxVoice.IsChecked == false
                && CheckBoxVoiceStyle.IsChecked == false
                && CheckBoxSpeed.IsChecked == false)
                {
                    ButtonApplyToProject.IsEnabled = false;
                }
            }
            else
            {
                if (CheckBoxVoice.IsChecked == true
                && CheckBoxVoiceStyle.IsChecked == true
                && CheckBoxSpeed.IsChecked == true)
                {
                    SelectCheckBoxAllSettings(true);
                }

                ButtonApplyToProject.IsEnabled = true;
            }
        }


        /// <summary>
        /// Both handlers are detached so that setting IsChecked does not run
        /// CheckBoxAllSettings_Checked, which would push the same state onto all four boxes. For
        /// example, unchecking only Voice would otherwise also uncheck Style, Speed and Pitch.
        /// </summary>
        private void SelectCheckBoxAllSettings(bool status)
        {
            CheckBoxAllSettings.Checked -= CheckBoxAllSettings_Checked;
            CheckBoxAllSettings.Unchecked -= CheckBoxAllSettings_Checked;

            CheckBoxAllSettings.IsChecked = status;

            // Both events must be reattached, or later clicks on "all settings" would stop
            // reaching the handler.
            CheckBoxAllSettings.Checked += CheckBoxAllSettings_Checked;
            CheckBoxAllSettings.Unchecked += CheckBoxAllSettings_Checked;
        }

        #endregion

        /// <summary>
        /// PreviewKeyUp is a tunnelling event, so the window sees Escape before a focused child
        /// control can handle it.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseWindow(false);
            }
        }


        #region Properties

        private string voiceName;
        /// <summary>
        /// Each setter raises PropertyChanged only when the value actually changes; strings are
        /// compared by value.
        /// </summary>
        public string VoiceName
        {
            get => voiceName;
            set
            {
                if (value != voiceName)
                {
                    voiceName = value;
                    OnPropertyChanged();
                }
            }
        }

        private string voiceStyle;
        public string VoiceStyle
        {
            get => voiceStyle;
            set
            {
                if (value != voiceStyle)
                {
                    voiceStyle = value;
                    OnPropertyChanged();
                }
            }
        }

        private int pitch;
        public int Pitch
        {
            get => pitch;
            set
            {
                if (value != pitch)
                {
                    pitch = value;
                    OnPropertyChanged();
                }
            }
        }

        private int rate;
        public int Rate
        {
            get => rate;
            set
            {
                if (value != rate)
                {
                    rate = value;
                    OnPropertyChanged();
                }
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
