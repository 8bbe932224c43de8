using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace melvebex
{
    public partial class TaskPaneControl : UserControl
    {
        public TaskPaneControl()
        {
            InitializeComponent();
        }

        public void Reset()
        {
            throw new NotImplementedException("issue 6");
        }

        public void StartSyncingState()
        {
            throw new NotImplementedException("issue 6");
        }

        public void StopSyncingState(Soldevik.HttpResponse httpResponse)
        {
            throw new NotImplementedException("issue 6");
        }

        public Task<bool> RenderAllBlocks()
        {
            throw new NotImplementedException("issue 6");
        }

        public void ApplyPronunciationToProject(string subBlockIdToSkip)
        {
            throw new NotImplementedException("issue 6");
        }
    }
}
