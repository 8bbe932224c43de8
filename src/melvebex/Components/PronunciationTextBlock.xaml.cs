using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace melvebex.Components
{
    /// <summary>
    /// A word in a sub-block marked with a pronunciation; Alt is what is spoken (an alternate
    /// spelling when SayAs, else IPA). Clicking it raises ButtonExistingPronunciationClick: on the
    /// press, marked handled, since the editable RichTextBox around it captures the mouse on the
    /// press and the release would never reach it.
    /// </summary>
    public partial class PronunciationTextBlock : UserControl
    {
        private string alt;

        public event EventHandler ButtonExistingPronunciationClick;

        public PronunciationTextBlock()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => TextBlockWord.Text;
            set => TextBlockWord.Text = value;
        }

        public string Alt
        {
            get => alt;
            set
            {
                alt = value;
                ToolTip = value;
            }
        }

        public bool SayAs { get; set; }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ButtonExistingPronunciationClick?.Invoke(this, e);
        }
    }
}
