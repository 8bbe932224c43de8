using System;
using System.Windows;
using Soldevik;

namespace melvebex.Dialogs
{
    public partial class PronunciationDialog : Window
    {
        public string SubBlockId { get; set; }
        public PronunciationStateEnum PronunciationStateEnum { get; set; }
        public string SelectedAlt { get; set; }
        public bool SayAs { get; set; }
        public string MixpanelActionType { get; set; }

        public PronunciationDialog(string voiceId, PhraseProperty phraseProperty)
        {
            InitializeComponent();
            throw new NotImplementedException("issue 7");
        }
    }
}
