/*
 * Runs the timer screen shown after a SmartLink connection. It tracks driver card presence,
 * tachograph time, connection state and the OMR timer, and starts the timer only while the
 * driver's activity is Rest. The message subscriptions are taken in the constructor and dropped in
 * Dispose together with stopping OMRService, so they last as long as the view model and not just
 * while the page is visible. Start reads the driver card with this object as callback.
 * OnSmartLinkOperationResult then chains a driver-activity read, whose working-state result
 * reaches ValidateDriverActivity, which starts OMRService with settings from the stored app
 * config. OMR state messages then update the circle and can stop the timer when activity is not
 * Rest.
 */
using System;
using System.Windows.Input;
using DTCOTimer.Core;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.Data.Entities;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.ViewModels
{
    public class DriveTimerViewModel: BaseViewModel, ISLOperationCallback
    {
        #region Properties

        public string StatusMessage
        {
            get { return Get(() => ""); }
            set 
            { 
                // Setting the text also updates IsStatusMessage, so the view can hide the label
                // whenever the message is empty.
                Set(value); 
                IsStatusMessage = !string.IsNullOrEmpty(value);
            }
        }

        public bool IsStatusMessage
        {
            get { return Get(() => false); }
            set { Set(value); }
        }

        public string StatusMessageHint
        {
            get { return Get(() => ""); }
            set 
            { 
                Set(value); 
                IsStatusMessageHint = !string.IsNullOrEmpty(value);
            }
        }

        public bool IsStatusMessageHint
        {
            get { return Get(() => false); }
            set { Set(value); }
        }

        public Color CircleColor
        {
            // The default comes from application resources; the stored value must be a Color,
            // because the cast unboxes it.
            get { return Get(() => (Color)Application.Current.Resources[Variables.CircleColorRed]); }
            set { Set(value); }
        }

        public Color InsideCircleColor
        {
            get { return Get(() => (Color)Application.Current.Resources[Variables.CircleInsideColorRed]); }
            set { Set(value); }
        }

        public float PercentComplete
        {
            // Starts at 1f until the first in-process OMR state supplies state.Percents.
            get { return Get(() => 1f); }
            set { Set(value); }
        }

        public int Seconds
        {
            get { return Get(() => 0); }
            set { Set(value); }
        }

        public string TimeDate
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        #endregion Properties

        #region ICommand

        public ICommand GoPreferencesCommand => MakeNavigateToCommand(PageNavigation.PreferencesPage,
                                                                    NavigationModeEnum.Normal,
                                                                    AppLocalization.Settings);

        /// <summary>
        /// Returns to the device list as the new root page.
        /// </summary>
        public ICommand ReconnectCommand => MakeNavigateToCommand(PageNavigation.DevicesListPage,
                                                                NavigationModeEnum.RootPage,
                                                                AppLocalization.ConnectToSmartLink, true);

        public ICommand StartCommand =>
        MakeCommand(OnStartCommand);

        public ICommand StopCommand =>
            MakeCommand(OnStopCommand);

        public ICommand CheckCardCommand =>
            MakeCommand(OnCardCheckingCommand);

        #endregion ICommand

        #region Localization
        
        /// <summary>
        /// The text is read and uppercased once, when the view model is constructed.
        /// </summary>
        public string BtnStart { get; } = AppLocalization.Start.ToUpper();

        public string BtnStop { get; } = AppLocalization.Stop.ToUpper();

        public string BtnCheckCard { get; } = AppLocalization.Refresh;
        public string BtnReconnect { get; } = AppLocalization.Reconnect;

        #endregion Localization

        private AppConfigRepository _confRepository;

        #region Constructor

        public DriveTimerViewModel()
        {
            SetPageState(PageStateEnum.Clean);
            // Subscribing in the constructor rather than on appearing means these handlers run
            // even while another page, such as preferences, is on top.
            MessagingCenter.Subscribe<SLOperationResult, bool>(this, Variables.SL_CARD_INSERTED, CardStateChanged);
            MessagingCenter.Subscribe<SLOperationResult, string>(this, Variables.SL_DTCO_DATETIME, DTCOTimeChanged);
            MessagingCenter.Subscribe<SLOperationResult, OMRState>(this, Variables.OMR_STATE_CHANGED, OMRStateChanged);
            MessagingCenter.Subscribe<SLOperationResult, SLConnectionStateEnum>(this, Variables.SL_CONNECTION_STATE, SLConnectionStateChanged);
            
            _confRepository = new AppConfigRepository(App.DbConnection);
            // OMRService is initialised before any reads, so OMRService.Instance is available to
            // the handlers below.
            OMRService.Init();
            // Unlike OnStartCommand, these first reads pass no callback.
            SmartLink.Instance.ReadDriverCard();
            SmartLink.Instance.ReadDriverActivity();
        }
        #endregion Constructor

        #region Events

        /// <summary>
        /// This is the callback for reads that pass this object. A driver-card slot result leads to
        /// an activity read with callback, and a working-state result is validated. Failed results
        /// and other card types only hide the loader.
        /// </summary>
        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            HideLoading();
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                var tacho = operationResult.SmartLinkCommand as SLCmdTachoCardSlot1;
                if (tacho != null)
                {
                    if (tacho.Result.CardType == SLTachoCardTypeEnum.DriverCard)
                    {
                        // Loading is shown again because the activity read is still pending. The
                        // next callback hides it.
                        ShowLoading();
                        SmartLink.Instance.ReadDriverActivity(this);
                        SmartLink.Instance.ReadDriverName();
                    }
                }
                else
                {
                    // check driver activity
                    var workingState = operationResult.SmartLinkCommand as SLCmdDriver1WorkingState;
                    if (workingState != null)
                    {
                        ValidateDriverActivity(workingState.Result);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is stopped together with the unsubscriptions, so no OMR state reaches
                // a disposed view model.
                OMRService.Instance.Stop();
                MessagingCenter.Unsubscribe<SLOperationResult, bool>(this, Variables.SL_CARD_INSERTED);
                MessagingCenter.Unsubscribe<SLOperationResult, string>(this, Variables.SL_DTCO_DATETIME);
                MessagingCenter.Unsubscribe<SLOperationResult, OMRState>(this, Variables.OMR_STATE_CHANGED);
                MessagingCenter.Unsubscribe<SLOperationResult, SLConnectionStateEnum>(this, Variables.SL_CONNECTION_STATE);
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Begins the start chain: card slot result, then driver activity, then
        /// ValidateDriverActivity. A thrown exception hides the loader, since no callback will
        /// come.
        /// </summary>
        private void OnStartCommand()
        {
            ShowLoading();
            try
            {
                SmartLink.Instance.ReadDriverCard(this);
            }
            catch(Exception ex)
            {
                Logger.Instance.Error(string.Format("Error occured. Description: {0}", ex));
                HideLoading();
            }
        }

        private void OnStopCommand()
        {
            // Only the timer is stopped here; the page state is not changed directly.
            OMRService.Instance.Stop();
        }

        private void OnCardCheckingCommand()
        {
            ShowLoading(AppLocalization.CheckingDriverCard);
            // No callback is passed, so the loader is hidden by the next card, OMR or
            // connection-state message handler.
            SmartLink.Instance.ReadDriverCard();
        }

        private void SLConnectionStateChanged(SLOperationResult operationResult, SLConnectionStateEnum sLConnectionState)
        {
            HideLoading();
            // On Disconnected the timer is stopped and the page shows NotFound. Other connection
            // states only hide the loader.
            if(sLConnectionState == SLConnectionStateEnum.Disconnected)
            {
                OMRService.Instance.Stop();
                SetPageState(PageStateEnum.NotFound, AppLocalization.SmartLinkWasDisconnected, AppLocalization.PleasePlugInSmartlink);
            }
        }

        private void CardStateChanged(SLOperationResult operationResult, bool isCardInserted)
        {
            HideLoading();
            if (isCardInserted)
            {
                // update driver name
                SmartLink.Instance.ReadDriverName();

                // Only NoData is reset to Clean, so re-inserting a card does not disturb a Normal
                // page with a running timer.
                if(State == PageStateEnum.NoData)
                {
                    SetPageState(PageStateEnum.Clean);
                }
            }
            else
            {
                // Removing the card stops the timer and sets NoData, which CardStateChanged later
                // clears when a card is inserted again.
                OMRService.Instance.Stop();
                SetPageState(PageStateEnum.NoData, AppLocalization.CardIsNotInserted, 
                    AppLocalization.PleaseInsertDriverCard);
            }
        }

        /// <summary>
        /// A fresh activity read is requested on every state message. The DriverActivity checked
        /// below is whatever the singleton holds at that moment.
        /// </summary>
        private void OMRStateChanged(SLOperationResult operationResult, OMRState state)
        {
            // update activity value
            SmartLink.Instance.ReadDriverActivity();
            HideLoading();
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                if (OMRService.Instance.Status == OMRServiceStatusEnum.Started)
                {
                    SetPageState(PageStateEnum.Normal);
                }
                else if(OMRService.Instance.Status == OMRServiceStatusEnum.Stopped)
                {
                    SetPageState(PageStateEnum.Clean);
                }
                else if (OMRService.Instance.Status == OMRServiceStatusEnum.InProcess)
                {
                    // The current State is kept and only the message is replaced, which also
                    // clears any earlier hint.
                    SetPageState(State, state.StatusMessage);
                    CircleColor = state.CircleColor;
                    InsideCircleColor = state.InsideColor;
                    Seconds = state.Seconds;
                    PercentComplete = state.Percents;

                    switch (state.State)
                    {
                        // Both cases share one rule: if activity is not Rest at this point, the
                        // user is warned, the timer stops, the page goes Clean, and the visuals
                        // already set are left as they are.
                        case OMRTimerStateEnum.StopBefore:
                        case OMRTimerStateEnum.PrepareToDrive:
                            // start work time - driver activity should be a Rest
                            if (SmartLink.Instance.DriverActivity != SLDriverActivityEnum.Rest)
                            {
                                BaseViewModel.ShowAlert(AppLocalization.Warning, AppLocalization.YouShouldStayRestActivity);
                                OMRService.Instance.Stop();
                                SetPageState(PageStateEnum.Clean);
                                return;
                            }
                            break;
                        // The timer is not stopped here. A hint asking for Rest is shown until the
                        // activity becomes Rest, and then the hint is dropped.
                        case OMRTimerStateEnum.StopAfter:
                            // stop work time, after driving activity return to Rest
                            if (SmartLink.Instance.DriverActivity != SLDriverActivityEnum.Rest)
                            {
                                // change status message to show HINT for Driver to change activity
                                SetPageState(State, state.StatusMessage, AppLocalization.ChangeActivityToRest);
                            }
                            else
                            {
                                SetPageState(State, state.StatusMessage);
                            }
                            break;
                    }
                }
            }
            else
            {
                // A failed or negative result stops the timer and resets the page.
                OMRService.Instance.Stop();
                SetPageState(PageStateEnum.Clean);
            }
        }

        private void DTCOTimeChanged(SLOperationResult operationResult, string time)
        {
            TimeDate = time;
        }

        /// <summary>
        /// A null result or any non-Rest activity shows the BeforeStartChangeActivity alert and a
        /// Clean page. For Rest, the messages are cleared and the timer is started with the sound
        /// flag and yellow-timer seconds from the config. Any exception, including one from a null
        /// config, is logged, and Start is not reached.
        /// </summary>
        private void ValidateDriverActivity(DataTypeDriverWorkingState result)
        {
            if (result != null && result.DriverActivity == SLDriverActivityEnum.Rest)
            {
                AppConfigEntity appConfig = null;
                try
                {
                    SetPageState(State);
                    appConfig = _confRepository.Get();
                    OMRService.Instance.Start(appConfig.IsSoundEnable, appConfig.YellowTimerSeconds);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(string.Format("Error occured. Description: {0}", ex));
                }
            }
            else
            {
                SetPageState(PageStateEnum.Clean);
                BaseViewModel.ShowAlert(AppLocalization.Warning, AppLocalization.BeforeStartChangeActivity);
            }
        }

        /// <summary>
        /// Writing through the StatusMessage and StatusMessageHint setters also resets
        /// IsStatusMessage and IsStatusMessageHint. The empty defaults hide both labels.
        /// </summary>
        private void SetPageState(PageStateEnum pageState, string msg = "", string hint = "")
        {
            State = pageState;
            StatusMessage = msg;
            StatusMessageHint = hint;
        }
        #endregion Methods
    }
}
