/*
 * Wraps a WPF Frame and records the previous and current page identifiers, taking each new
 * identifier from the ToString of the page passed to NavigateTo. GoBack and RemoveBackEntry act on
 * the frame's journal only when it has a back entry, and they leave LastPage and CurrentPage
 * unchanged.
 */
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


namespace Soldevik.Another
{
    public class NavigationService
    {
        private System.Windows.Controls.Frame MainFrame;

        /// <summary>
        /// Holds an empty string until the first NavigateTo call.
        /// </summary>
        private string LastPage { get; set; } 
        private string CurrentPage { get; set; }  

        public NavigationService(System.Windows.Controls.Frame mainFrame, string currentPage) 
        {
            MainFrame = mainFrame;
            LastPage = string.Empty; 
            CurrentPage = currentPage;
        }

        public bool NavigateTo(object page)
        {
            // Go to the page

            LastPage = CurrentPage;  
            // The page must be non-null, since ToString is called before navigating; both fields
            // are updated even when Navigate returns false.
            CurrentPage = page.ToString();
            return MainFrame.Navigate(page);
        }

        public void GoBack()
        {
            if (MainFrame.CanGoBack)
            {
                MainFrame.GoBack();
            }
        }

        public void RemoveBackEntry()
        {
            if (MainFrame.CanGoBack)
            {
                MainFrame.RemoveBackEntry();
            }

        }
        public string GetLastPage()
        {
            return LastPage;
        }


    }
}
