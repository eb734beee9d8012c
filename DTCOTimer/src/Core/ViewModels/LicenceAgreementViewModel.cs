/*
 * Shows the licence text from an HTML file in the platform's licence folder. When the user
 * accepts, it sets the accepted flag in the app configuration and then goes to the device list as
 * the new root page.
 */
using System;
using System.IO;
using System.Windows.Input;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;

namespace DTCOTimer.Core.ViewModels
{
	public class LicenceAgreementViewModel : BaseViewModel
	{


		#region COMMANDS
		public ICommand AcceptCommand => MakeCommand(OnAccepted);
		#endregion

		#region PROPERTIES
		public string BtnAccept => AppLocalization.Accept;

		public string FileSource
		{
			get => Get<string>("", "FileSource");
			set => Set(value, "FileSource");
		}

		#endregion


		#region CONSTRUCTOR
		public LicenceAgreementViewModel()
		{
			FileSource = Path.Combine(AppTool.Instance.GetLicenceHtml(), "LicenceText.html");
		}
		#endregion

		private void OnAccepted()
		{
			ShowLoading();
			AppConfigRepository appConfigRepository = null;
			try
			{
				// A short-lived repository is disposed in finally, whether or not the save
				// succeeded.
				appConfigRepository = new AppConfigRepository(App.DbConnection);
				var appConfig = appConfigRepository.Get();
				appConfig.LicenceAccepted = true;
				appConfigRepository.Save(appConfig);
			}
			catch (Exception e)
			{
				Logger.Instance.Error($"Unable to store data into database. Error: {e}");
			}
			finally
			{
				appConfigRepository?.Dispose();
			}           

			// Navigation happens even when the flag could not be stored, so the licence may be
			// shown again on the next start.
			NavigateTo("DevicesListPage", NavigationModeEnum.RootPage, AppLocalization.ConnectToSmartLink);
		}

	}
}
