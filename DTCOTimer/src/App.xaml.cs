/*
 * Sets up the Xamarin.Forms application. The constructor reads the stored configuration to choose
 * and apply a UI culture, then initialises navigation and dialog services. On start and on resume
 * the same gate runs: the licence agreement page is shown while the licence is not accepted, then
 * the device list while Bluetooth is not connected, and only then are the command-queue and
 * watchdog threads run. Going to sleep stops an OMR service that is not already stopped, then both
 * threads. One lazily created SQLite connection is shared through a static property.
 */
using System;
using Xamarin.Forms;
using DTCOTimer.Core.Utils;
using DTCOTimer.Core.Data.Entities;
using SQLite;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Enums;
using System.Globalization;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.Services;
using DTCOTimer.Localization;
using System.Resources;

namespace DTCOTimer
{
    public partial class App : Application
    {
        private static SQLiteConnection _dbConnection;

        public static SQLiteConnection DbConnection
        {
            get
            {
                // Created on first access; every later read returns the same connection, so
                // repositories share it and disposing a repository is not expected to close it.
                if (_dbConnection == null)
                {
                    _dbConnection = AppTool.Instance.DbConnection();
                }

                return _dbConnection;
            }
        }

        public App()
        {
            InitializeComponent();

            // Init runs first, so AppLocalization.Culture is already set when OnStart builds
            // localized page titles.
            Init();

            NavigationService.Init(this);
            DialogService.Init(this);
        }

        protected override void OnStart()
        {
            // The licence check comes before the Bluetooth check, so an unaccepted licence always
            // wins even if a device is connected.
            if (!LicenceAccepted())
            {
                NavigationService.Instance.SetMainPage("LicenceAgreementPage", null, AppLocalization.LicenceAgreement);
            }
            else
            {
                if (!BluetoothService.Instance.IsConnected)
                {
                    NavigationService.Instance.SetMainPage("DevicesListPage", null, AppLocalization.ConnectToSmartLink);
                }
                else
                {
                    CmdQueueThread.Instance.Run();
                    WatchDogThread.Instance.Run();
                }
            }
        }

        protected override void OnSleep()
        {
            if (OMRService.Instance != null && OMRService.Instance.Status != OMRServiceStatusEnum.Stopped)
            {
                OMRService.Instance.Stop();
            }

            WatchDogThread.Instance.Stop();                                     
            CmdQueueThread.Instance.Stop();
        }

        protected override void OnResume()
        {
            if (!LicenceAccepted())
            {
                NavigationService.Instance.SetMainPage("LicenceAgreementPage", null, AppLocalization.LicenceAgreement);
            }
            else
            {
                if (!BluetoothService.Instance.IsConnected)
                {
                    NavigationService.Instance.SetMainPage("DevicesListPage", null, AppLocalization.ConnectToSmartLink);
                }
                else
                {
                    CmdQueueThread.Instance.Run();
                    WatchDogThread.Instance.Run();
                }
            }
        }

        private bool LicenceAccepted()
        {
            // Stays false if reading fails, so a database error sends the user back to the licence
            // page instead of crashing.
            var result = false;
            AppConfigRepository repository = null;

            try
            {
                repository = new AppConfigRepository(DbConnection);
                result = repository.Get().LicenceAccepted;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable get data from database. Description: {0}", ex));
            }
            finally
            {
                // The repository is null here when its constructor threw, hence the
                // null-conditional call.
                repository?.Dispose();
            }

            return result;
        }

        private void Init()
        {
            AppConfigRepository repository = null;

            try
            {
                repository = new AppConfigRepository(DbConnection);
                AppConfigEntity config = repository.Get();
                CultureInfo culture = null;

                // A null or empty language means the device culture is used and saved, so later
                // starts take the stored code instead.
                if (string.IsNullOrEmpty(config.Language))
                {
                    culture = AppTool.Instance.GetCurrentCultureInfo();
                    // Stored as the lower-case two-letter code, for example "de", from which the
                    // next start builds the culture.
                    config.Language = culture.TwoLetterISOLanguageName.ToLower();
                    repository.Save(config);
                }
                else
                {
                    // An unknown stored code makes this throw; the catch below logs it and no
                    // culture is applied.
                    culture = new CultureInfo(config.Language);
                }

                // Sets both the localized resource lookup and the platform locale, so text and
                // formatting match.
                AppLocalization.Culture = culture;
                AppTool.Instance.SetLocale(culture);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable get data from database. Description: {0}", ex));
            }
            finally
            {
                repository?.Dispose();
            }
        }
    }
}
