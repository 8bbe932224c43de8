/*
 * Shows a searchable list of language names and reports which one the user picks. The constructor
 * keeps a fixed copy of the given names in Languages and a bound, filterable copy in LanguageList.
 * Typing in the search box rebuilds LanguageList from the fixed copy. Clicking a list button
 * stores that button's string in SelectedLanguage before raising ButtonLanguageSelectedClick, so
 * handlers can read SelectedLanguage inside the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace melvebex.Components
{
    /// <summary>
    /// Interaction logic for LanguageContentPopup.xaml
    /// </summary>
    public partial class LanguageContentPopup : UserControl
    {
        public event EventHandler ButtonLanguageSelectedClick;
        public string SelectedLanguage { get; set; }

        public ObservableCollection<string> LanguageList { get; set; }

        private List<string> Languages { get; set; }

        public LanguageContentPopup(List<string> languages)
        {
            InitializeComponent();
            // Setting the control as its own data context lets the view's bindings resolve against
            // properties such as LanguageList.
            DataContext = this;

            LanguageList = new ObservableCollection<string>(languages);
            // A separate copy is kept because LanguageList is cleared on every search, so the full
            // set must come from somewhere else.
            Languages = new List<string>(languages);
        }

        private void TextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBoxSearch.Text.Length == 0)
            {
                LanguageList.Clear();
                Languages.ForEach(x =>
                {
                    LanguageList.Add(x);
                });
                return;
            }
            
            LanguageList.Clear();
            Languages.ForEach(x =>
            {
                // Case-insensitive substring match, so typing "ENG" keeps "English".
                if (x.ToLower().Contains(TextBoxSearch.Text.ToLower()))
                {
                    LanguageList.Add(x);
                }
            });
        }

        private void ButtonTextClear_Click(object sender, RoutedEventArgs e)
        {
            TextBoxSearch.Text = "";
        }

        private void ButtonLanguageSelected_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Each list button's DataContext is the string item it was generated for.
            SelectedLanguage = button.DataContext as string;

            ButtonLanguageSelectedClick?.Invoke(this, e);
        }
    }
}
