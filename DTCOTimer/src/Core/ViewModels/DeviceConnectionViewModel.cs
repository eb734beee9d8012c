/*
 * Lets the user enter the PIN for the SmartLink device picked on the list page and connect to it.
 * The constructor reads the device name from the SmartLink singleton and fills Pin from the
 * database entity stored under that name. Submit checks the digits-only PIN and starts
 * ConnectAsync. The outcome arrives later as an SL_CONNECTION_STATE message, which this page only
 * receives while visible, because it subscribes on appearing and unsubscribes on disappearing. A
 * connected result saves the name and PIN, then makes the drive timer the new root page. An
 * other-session-active error forces the old session closed and requests a token again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Data.Entities;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.ViewModels
{
    public class DeviceConnectionViewModel: BaseViewModel
    {
        #region Properties

        public string StatusMessage
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string StatusHint
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string SmartLinkName
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string Pin
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string ErrorMessage
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        #endregion Properties

        #region ICommand

        public ICommand GoPreferencesCommand => MakeNavigateToCommand(PageNavigation.PreferencesPage,
                                                                    NavigationModeEnum.Normal,
                                                                    AppLocalization.Settings);

        public ICommand SubmitCommand =>
        MakeCommand(OnSubmit);

        public ICommand ReconnectCommand =>
            MakeCommand(() => { NavigateBack(); });

        #endregion ICommand

        #region localization

        public string BtnSubmit => AppLocalization.Submit;

        public string TxtPinPH => AppLocalization.EnterPinHerePH;

        public string LblPinHint => AppLocalization.EnterPinHint;

        public string BtnRefresh => AppLocalization.Refresh;

        public string BtnReconnect => AppLocalization.Reconnect;

        #endregion localization

        private SmartLinkRepository _slRepository;

        #region Constructor

        public DeviceConnectionViewModel()
        {
            SetState(PageStateEnum.Normal);

            // The device name comes from whatever DevicesListViewModel.OnSmartlinkSelected stored
            // in the singleton before navigating here.
            SmartLinkName = SmartLink.Instance.Name;
            _slRepository = new SmartLinkRepository(App.DbConnection);

            SmartLinkEntity slEntity = null;
            // A database failure is only logged, so the page still opens, just with an empty Pin
            // field.
            try
            {
                slEntity = _slRepository.Find(SmartLinkName);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable to get data from database. Description: {0}", ex));
            }
            if (slEntity != null)
            {
                // Pin is prefilled exactly as StoreConnectionData saved it after the last
                // successful connection to this device name.
                Pin = slEntity.Pin;
            }
        }

        #endregion Constructor
        #region Events

        public override bool OnBackButtonPressed()
        {
            // Clears the selected device so that leaving this page does not keep a device that was
            // never connected.
            SmartLink.Instance.SetSmartLinkDevice(null);
            return false;
        }

        public override Task OnPageAppearing()
        {
            Logger.Instance.Info("<DeviceConnectionViewModel> ^^^ OnPageAppearing");
            // Subscribing here rather than in the constructor means the connection result only
            // reaches this page while it is on screen.
            MessagingCenter.Subscribe<SLOperationResult, SLConnectionStateEnum>(this,
                                                                                Variables.SL_CONNECTION_STATE,
                                                                                SLConnectionStateChanged);
            return base.OnPageAppearing();
        }

        public override Task OnPageDisappearing()
        {
            Logger.Instance.Info("<DeviceConnectionViewModel> ^^^ OnPageDisappearing");
            MessagingCenter.Unsubscribe<SLOperationResult, SLConnectionStateEnum>(this,
                                                                                Variables.SL_CONNECTION_STATE);
            return base.OnPageDisappearing();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The repository is created in the constructor and is owned only by this view
                // model, so it is released here.
                _slRepository.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// The loading indicator stays up after a successful ConnectAsync call and is hidden when
        /// SLConnectionStateChanged receives the result message. If the call throws, the indicator
        /// is hidden here instead, since no message may follow.
        /// </summary>
        private async void OnSubmit()
        {
            ShowLoading(AppLocalization.Connecting);
            string pin = Helpers.KeepDigits(Pin);
            // Only exactly six digits are accepted: a filtered value of 5 or 7 characters hides
            // the loader and shows WrongPin without contacting the device.
            if (pin.Length != 6)
            {
                HideLoading();
                SetState(PageStateEnum.Normal, AppLocalization.WrongPin);
                return;
            }

            try
            {
                await SmartLink.Instance.ConnectAsync(pin);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Error occured when try to connect. Description: {0}", ex));
                HideLoading();
            }
        }

        /// <summary>
        /// Loading is hidden first for every outcome. A successful result whose state is not
        /// Connected changes nothing else on the page.
        /// </summary>
        private void SLConnectionStateChanged(SLOperationResult operationResult,
                                              SLConnectionStateEnum connState)
        {
            HideLoading();
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                if (connState == SLConnectionStateEnum.Connected)
                {
                    // The data is stored before navigating, so the PIN is saved only after the
                    // device has accepted it.
                    StoreConnectionData();
                    NavigateTo(PageNavigation.DriveTimerPage,
                              NavigationModeEnum.RootPage,
                              AppLocalization.DTCOTimer, null, true, true);
                }
            }
            else
            {
                // A wrong PIN leaves the page in Normal state with the device's message, so the
                // user can retype and submit again.
                if (operationResult.SmartLinkErrorCode == SLErrorCodeEnum.INVALID_PIN)
                {
                    SetState(PageStateEnum.Normal, operationResult.Message);
                }
                else
                {
                    if (operationResult.SmartLinkErrorCode == SLErrorCodeEnum.OTHER_SESSION_ACTIVE)
                    {
                        SetState(PageStateEnum.Normal, operationResult.Message);
                        // The message is shown first, then the old session is replaced. The result
                        // of that attempt comes back through this same handler.
                        ReconnectToSmartLink();
                    }
                    else
                    {
                        // Any other error moves the page to NotFound, where ReconnectCommand
                        // returns to the device list.
                        SetState(PageStateEnum.NotFound, operationResult.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Force-closes the current session, then sends a GetToken command carrying the digits-only
        /// PIN as bytes. Failures are logged, not shown.
        /// </summary>
        private void ReconnectToSmartLink()
        {
            try
            {
                SmartLink.Instance.ForceCloseSession();
                var cmd = SmartLink.Instance.GetCommand(SLSessionHandlingEnum.GetToken,
                                                        Helpers.StringToByteArray(Helpers.KeepDigits(Pin)));
                SmartLink.Instance.Execute(cmd);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable to create command '{0}'. Description: {1}", SLSessionHandlingEnum.ForceCloseSession.ToString(), ex));
            }
        }

        /// <summary>
        /// Inserts or updates the entity keyed by SmartLinkName. CreatedOn is overwritten with the
        /// current time on every successful connection, not only the first one.
        /// </summary>
        private void StoreConnectionData()
        {
            SmartLinkEntity slEntity = null;
            try
            {
                slEntity = _slRepository.Find(SmartLinkName);
                if (slEntity == null)
                {
                    slEntity = new SmartLinkEntity();
                }
                slEntity.Name = SmartLinkName;
                slEntity.Pin = Pin;
                slEntity.CreatedOn = DateTime.Now;
                _slRepository.AddOrUpdate(slEntity);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(string.Format("Unable to store data in database. Description: {0}", ex));
            }
        }

        /// <summary>
        /// The default empty strings mean every call clears the previous message and hint unless
        /// new ones are passed.
        /// </summary>
        private void SetState(PageStateEnum state, string statusMsg = "", string statusMsgHint = "")
        {
            State = state;
            StatusMessage = statusMsg;
            StatusHint = statusMsgHint;
        }

        #endregion Methods
    }
}
