using System;
using System.Windows.Controls;

namespace melvebex.FetchSpeakerNotesPage
{
    public partial class FetchSpeakerNotesPage : UserControl
    {
        public FetchSpeakerNotesPage()
        {
            InitializeComponent();
            throw new NotImplementedException("issue 5");
        }
    }
}
