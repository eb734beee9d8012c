/*
 * Backs the settings page: a sound switch saved through AppConfigRepository, two commands that
 * push the languages and firmware pages, and five SmartLink and DTCO identifiers. On construction
 * it loads the saved sound setting and the identifiers cached for the current SmartLink name,
 * then, when the adapter is connected, sends five commands whose answers each replace one value
 * and write the whole set back to the cache. Both repositories use App.DbConnection and are
 * disposed with the view model.
 */
using System;
using System.Windows.Input;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Data.Entities;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;

namespace DTCOTimer.Core.ViewModels
{
    /// <summary>
    /// Settings: the sound switch kept in AppConfig, the way to the languages and firmware pages,
    /// and the SmartLink and DTCO information, read from the adapter when connected and kept in
    /// SmartlinkInfo, otherwise shown from there.
    /// </summary>
    public class PreferencesViewModel : BaseViewModel, ISLOperationCallback
    {
        /// <summary>
        /// Serializes StoreInfo's read and then insert-or-update, so two answers cannot both find
        /// no row and both add one.
        /// </summary>
        private readonly object _infoLock = new object();
        private AppConfigRepository _confRepository;
        private SmartLinkRepository _slRepository;

        #region Properties

        /// <summary>
        /// Starts as true until the saved value is loaded; every set through this property is saved
        /// at once.
        /// </summary>
        public bool IsSoundEnable
        {
            get { return Get(true); }
            set
            {
                Set(value);
                // Saves on every set, whether or not the value changed.
                SaveSoundSetting(value);
            }
        }

        public string SLFirmwareVersion
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string SLLastUpdate
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string SLSerialNumber
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string DTCOHWNumber
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string DTCOSWNumber
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        #endregion Properties

        #region ICommand

        /// <summary>
        /// The property builds a new command on each read; the pushed page is titled with the
        /// localized Language text.
        /// </summary>
        public ICommand GoToLanguagesCommand => MakeNavigateToCommand(PageNavigation.LanguagesPage,
                                                                    NavigationModeEnum.Normal,
                                                                    AppLocalization.Language);

        public ICommand GoToFirmwareUpgradeCommand => MakeNavigateToCommand(PageNavigation.FirmwareUpgradePage,
                                                                          NavigationModeEnum.Normal,
                                                                          AppLocalization.SmartLink);

        #endregion ICommand

        #region Localization

        public string LblSounds => AppLocalization.Sounds;
        public string LblLanguage => AppLocalization.Language;
        public string LblSmartLink => AppLocalization.SmartLink;
        public string LblVersion => AppLocalization.Version;
        public string LblLastUpdate => AppLocalization.LastUpdate;
        public string LblSerialNumber => AppLocalization.SerialNumber;
        public string LblDTCO => AppLocalization.DTCO;
        public string LblHardwareNumber => AppLocalization.HardwareNumber;
        public string LblSoftwareNumber => AppLocalization.SoftwareNumber;

        #endregion Localization

        public PreferencesViewModel()
        {
            try
            {
                _confRepository = new AppConfigRepository(App.DbConnection);
                _slRepository = new SmartLinkRepository(App.DbConnection);
                // Set through the store, so loading the kept value does not save it again.
                Set(_confRepository.Get().IsSoundEnable, nameof(IsSoundEnable));
                // The cached values for the current SmartLink name are shown first, so the page
                // has data while disconnected or before the adapter answers.
                ShowInfo(_slRepository.GetSmartLinkInfo(SmartLink.Instance.Name));
            }
            catch (Exception ex)
            {
                // A database failure leaves the defaults and is only logged; the adapter is still
                // queried below.
                Logger.Instance.Error(string.Format("Unable to get data from database. Description: {0}", ex));
            }

            // Outside the try, so the query runs even when the database steps failed.
            if (SmartLink.Instance.ConnectionState == SLConnectionStateEnum.Connected)
            {
                ReadInfo();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _confRepository?.Dispose();
                _slRepository?.Dispose();
            }
            base.Dispose(disposing);
        }

        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            // Failed or negative answers leave the shown value as it is and store nothing.
            if (!operationResult.IsOk || operationResult.IsNegativeResponse)
            {
                return;
            }

            // The type of the command carried by the result picks the property to fill; any other
            // command returns before storing.
            switch (operationResult.SmartLinkCommand)
            {
                case SLCmdFirmwareVersion cmd:
                    SLFirmwareVersion = cmd.Result.CmdResult;
                    break;
                case SLCmdDateOfLastFirmwareUpdate cmd:
                    SLLastUpdate = cmd.Result.CmdResult;
                    break;
                case SLCmdSerialNumber cmd:
                    SLSerialNumber = cmd.Result.CmdResult;
                    break;
                case SLCmdSystemSupplierECUHardwareNumber cmd:
                    DTCOHWNumber = cmd.Result.CmdResult;
                    break;
                case SLCmdSystemSupplierECUSoftwareNumber cmd:
                    DTCOSWNumber = cmd.Result.CmdResult;
                    break;
                default:
                    return;
            }

            // Every accepted answer stores all five values, so the row is written up to five
            // times, with values not yet answered taken from what is shown.
            StoreInfo();
        }

        private void ReadInfo()
        {
            try
            {
                var smartLink = SmartLink.Instance;
                // Each command gets this view model as its callback before Execute, so its answer
                // comes back through OnSmartLinkOperationResult.
                foreach (var cmd in new[]
                {
                    smartLink.GetCommand(SLConfigurationEnum.FirmwareVersion),
                    smartLink.GetCommand(SLConfigurationEnum.DateOfLastFirmwareUpdate),
                    smartLink.GetCommand(SLConfigurationEnum.SerialNumber),
                    smartLink.GetCommand(SLCmdRDBIDictionaryEnum.SystemSupplierECUHardwareNumber),
                    smartLink.GetCommand(SLCmdRDBIDictionaryEnum.SystemSupplierECUSoftwareNumber)
                })
                {
                    cmd.OperationCallback = this;
                    smartLink.Execute(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"Error occured. Description: {ex}");
            }
        }

        private void ShowInfo(SmartLinkInfoEntity info)
        {
            // With no cached row for this SmartLink, the properties keep their defaults.
            if (info == null)
            {
                return;
            }

            SLFirmwareVersion = info.SLFirmwareVersion;
            SLLastUpdate = info.SLLastUpdate;
            SLSerialNumber = info.SLSerialNumber;
            DTCOHWNumber = info.DTCOHWNumber;
            DTCOSWNumber = info.DTCOSWNumber;
        }

        /// <summary>
        /// Keeps the shown values for the connected SmartLink, one SmartlinkInfo row per SmartLink.
        /// </summary>
        private void StoreInfo()
        {
            lock (_infoLock)
            {
                try
                {
                    // The row is found by the SmartLink's name; when there is none, one is made
                    // only if the SmartLink itself is in the database, linked by its Id.
                    var info = _slRepository.GetSmartLinkInfo(SmartLink.Instance.Name);
                    if (info == null)
                    {
                        var smartLinkEntity = _slRepository.Find(SmartLink.Instance.Name);
                        if (smartLinkEntity == null)
                        {
                            // A SmartLink not in the database gets no info row; the values stay
                            // only on screen.
                            return;
                        }
                        info = new SmartLinkInfoEntity { SLId = smartLinkEntity.Id };
                    }

                    info.SLFirmwareVersion = SLFirmwareVersion;
                    info.SLLastUpdate = SLLastUpdate;
                    info.SLSerialNumber = SLSerialNumber;
                    info.DTCOHWNumber = DTCOHWNumber;
                    info.DTCOSWNumber = DTCOSWNumber;
                    // One call covers both the new and the existing row.
                    _slRepository.AddOrUpdateSmartLinkInfo(info);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(string.Format("Unable to store data in database. Description: {0}", ex));
                }
            }
        }

        private void SaveSoundSetting(bool isSoundEnable)
        {
            try
            {
                // Reads the current config and changes only IsSoundEnable, so the other settings
                // in it are kept.
                var config = _confRepository.Get();
                config.IsSoundEnable = isSoundEnable;
                _confRepository.Save(config);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable to store data in database. Description: {0}", ex));
            }
        }
    }
}
