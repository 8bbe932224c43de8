using Soldevik.Another;

namespace Soldevik.Interfaces
{
    /// <summary>
    /// What a dialog needs of its presentation's context to move the task pane to another page.
    /// </summary>
    public interface IAppContext
    {
        NavigationService NavigationService { get; }
    }
}
