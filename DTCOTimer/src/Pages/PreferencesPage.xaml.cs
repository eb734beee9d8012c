/*
 * Loads the preferences layout. When the language entry is tapped, it runs the
 * PreferencesViewModel's command for going to languages; with any other view model, or none, the
 * tap does nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DTCOTimer.Core;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.ViewModels;
using DTCOTimer.Localization;
using DTCOTimer.Core.Extensions;

namespace DTCOTimer.Pages
{
    public partial class PreferencesPage : BasePage
    {
        public PreferencesPage()
        {
            InitializeComponent();
        }

        private void LanguageSelectTapped(object sender, EventArgs e)
        {
            if (BaseViewModel is PreferencesViewModel vm)
            {
                vm.GoToLanguagesCommand.Execute(null);
            }
        }
    }
}
