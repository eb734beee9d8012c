/*
 * Lists languages, and when one is tapped, asks the LanguagesViewModel to apply it, then reloads
 * the XAML. Errors are logged, not thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DTCOTimer.Core;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.ViewModels;
using DTCOTimer.Localization;
using DTCOTimer.Core.Extensions;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Pages
{
	public partial class LanguagesPage : BasePage
	{
		public LanguagesPage()
		{
			InitPage();
		}

		private void InitPage()
		{
			InitializeComponent();
			// Setting the selection back to null right away keeps no row highlighted.
			lstLangs.ItemSelected += (object sender, SelectedItemChangedEventArgs e) => { lstLangs.SelectedItem = null; };
			lstLangs.ItemTapped += (object sender, ItemTappedEventArgs e) => { OnLanguageTapped(e.Item as LanguageItem); };
		}

		private void OnLanguageTapped(LanguageItem langItem)
		{
			if (BaseViewModel != null && BaseViewModel is LanguagesViewModel vm)
			{
				try
				{
					vm.SetupAppLanguage(langItem);

					// Calling InitPage reruns InitializeComponent and attaches both list handlers
					// once more.
					InitPage();
				}
				catch (Exception ex)
				{
					Logger.Instance.Error($"Error occured. Description: {ex}");
				}
			}
			else
				Logger.Instance.Error($"ViewModel can't be found.");
		}
	}
}
