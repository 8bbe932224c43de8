using System;
using System.Windows.Controls;

namespace melvebex.WorkspaceSelectionPage
{
    public partial class WorkspaceSelectionPage : UserControl
    {
        public WorkspaceSelectionPage()
        {
            InitializeComponent();
            throw new NotImplementedException("issue 5");
        }
    }
}
