/*
 * Shows the app's language list, with the stored language marked as selected, and lets the user
 * switch the language after a confirmation. The constructor reads the saved language from the
 * configuration database and marks the matching item. SetupAppLanguage stops the OMR service,
 * saves the new code and then, on the UI thread, sets the culture and rebuilds the main page. The
 * repository opened in the constructor is reused when saving and is disposed with the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Data.Entities;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.ViewModels
{
    public class LanguagesViewModel : BaseViewModel
    {
	    /// <summary>
	    /// Opened in the constructor and kept open until Dispose. If the database could not be
	    /// reached, it may stay null.
	    /// </summary>
	    private AppConfigRepository appConfigRepository;

	    public ObservableCollection<LanguageItem> LanguagesCollection { get; set; }

		public string lblSelectLanguage => AppLocalization.SelectLanguage;

        public LanguagesViewModel()
        {
            LanguagesCollection = LanguagesFactory.GetLangCollection();
            CultureInfo ci = null;
            try
            {
				appConfigRepository = new AppConfigRepository(App.DbConnection);
				var appConfig = appConfigRepository.Get();
				ci = new CultureInfo(appConfig.Language);
            }
            catch (Exception e)
            {
	            Logger.Instance.Error($"Unable to reach the database. Error: {e}");
            }
            // Matches on the two-letter ISO name, ignoring case. For example, a stored "de-DE"
            // selects an item whose culture is "de". If the database read failed, ci is null and
            // nothing gets selected.
            var storedLanguage = LanguagesCollection.FirstOrDefault(x => ci != null && x.Culture.TwoLetterISOLanguageName.ToLower() == ci.TwoLetterISOLanguageName.ToLower());
            if (storedLanguage != null)
            {
                ChangeLanguage(storedLanguage.Code);
            }
        }
        public async void SetupAppLanguage(LanguageItem language)
        {
            if (language == null)
            {
                // Rejects a null language before the confirmation dialog is shown.
                throw new ArgumentNullException($"Argument 'language' can not be null");
            }

            var performSetup = await ShowQuestion(AppLocalization.Warning, AppLocalization.ToApplyAppWillBeReloaded, AppLocalization.Ok, AppLocalization.Cancel);
            if (performSetup)
            {
                ShowLoading();

                // The service is stopped before the language switch, because the app is reloaded
                // afterwards.
                if (OMRService.Instance != null && OMRService.Instance.Status != OMRServiceStatusEnum.Stopped)
                {
                    OMRService.Instance.Stop();
                }

                // If the code is not in the collection, nothing is saved and the page is not
                // rebuilt.
                var changed = ChangeLanguage(language.Code);
                if (changed)
                {
					try
					{
						var appConfig = appConfigRepository.Get();
						// Saved in lower case, which the constructor can still match because it
						// compares ISO names, not codes.
						appConfig.Language = language.Code.ToLower();
						appConfigRepository.Save(appConfig);
					}
					catch (Exception e)
					{
						Logger.Instance.Error($"Unable to reach the database. Error: {e}");
					}

                    // Runs even if saving failed, so the switch takes effect for the current
                    // session. The page that opens depends on whether a SmartLink is connected.
                    Device.BeginInvokeOnMainThread(() =>
                    {
	                    AppLocalization.Culture = language.Culture;
						AppTool.Instance.SetLocale(language.Culture);
						if (SmartLink.Instance.ConnectionState == DTCOSmartlinkLib.Enums.SLConnectionStateEnum.Connected)
						{
							NavigationService.Instance.SetMainPage(PageNavigation.DriveTimerPage, null, AppLocalization.DTCOTimer);
						}
						else
						{
							NavigationService.Instance.SetMainPage(PageNavigation.DevicesListPage, null, AppLocalization.ConnectToSmartLink);
						}
					});                   
                }
            }
        }

        /// <summary>
        /// Changes the language.
        /// </summary>
        /// <param name="code">Language code.</param>
        /// <returns>True if the language was found and selected.</returns>
        private bool ChangeLanguage(string code)
        {
            var language = LanguagesCollection.FirstOrDefault(x => x.Code == code);
            if (language != null)
            {
                // Select is run only for its side effect, which is clearing IsSelected. ToList
                // forces it to run. Without ToList, nothing would be cleared and more than one
                // item could end up selected.
                LanguagesCollection
                    .Where(x => x.IsSelected)
                    .Select(x =>
                    {
                        x.IsSelected = false;
                        return x;
                    })
                    .ToList();
                language.IsSelected = true;

	            return true;
            }
            return false;
        }

	    protected override void Dispose(bool disposing)
	    {
		    // The repository is released only on an explicit dispose, not during finalization.
		    if (disposing)
		    {
			    appConfigRepository?.Dispose();
		    }
		    base.Dispose(disposing);
	    }
    }
}
