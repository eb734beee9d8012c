/*
 * Feeds the status bar: card state, driver names, driver activity and connection state, copied
 * from SmartLink.Instance. It reads them once on construction and again whenever SmartLink sends a
 * card, name or connection message, while the activity message sets DriverActivity straight from
 * its payload. The disconnect command asks for confirmation, then stops the countdown, disconnects
 * and shows the device list as a new root.
 */
using System.Windows.Input;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.ViewModels
{
    /// <summary>
    /// Card, driver, activity and connection of the status bar on each page; starts from
    /// SmartLink's current state and follows its messages.
    /// </summary>
    public class StatusBarViewModel : BaseViewModel
    {
        public bool IsCardInserted
        {
            get { return Get(false); }
            set { Set(value); }
        }

        public string DriverSName
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public string DriverFName
        {
            get { return Get(() => ""); }
            set { Set(value); }
        }

        public SLDriverActivityEnum DriverActivity
        {
            get { return Get(SLDriverActivityEnum.Unknown); }
            set { Set(value); }
        }

        public SLConnectionStateEnum ConnectionState
        {
            get { return Get(SLConnectionStateEnum.Disconnected); }
            set { Set(value); }
        }

        /// <summary>
        /// The property builds a new command on each read.
        /// </summary>
        public ICommand DisconnectFromSL => MakeCommand(OnDisconnect);

        public StatusBarViewModel()
        {
            ShowSmartLinkState();

            // Card, name and connection messages reread the whole state instead of using their
            // payload, so the names and card state change together when a card or the connection
            // changes.
            MessagingCenter.Subscribe<SLOperationResult, bool>(this, Variables.SL_CARD_INSERTED, (result, isInserted) => ShowSmartLinkState());
            // Activity takes the message value as it comes, without rereading SmartLink.
            MessagingCenter.Subscribe<SLOperationResult, SLDriverActivityEnum>(this, Variables.SL_DRIVER_ACTIVITY, (result, activity) => DriverActivity = activity);
            MessagingCenter.Subscribe<SLOperationResult, DataTypeDriverName>(this, Variables.SL_DRIVER_NAME, (result, name) => ShowSmartLinkState());
            MessagingCenter.Subscribe<SLOperationResult, SLConnectionStateEnum>(this, Variables.SL_CONNECTION_STATE, (result, state) => ShowSmartLinkState());
        }

        private void ShowSmartLinkState()
        {
            var smartLink = SmartLink.Instance;
            IsCardInserted = smartLink.IsCardInserted;
            // No driver name gives empty strings rather than null.
            DriverSName = smartLink.DriverName?.Surname ?? "";
            DriverFName = smartLink.DriverName?.FirstNames ?? "";
            DriverActivity = smartLink.DriverActivity;
            ConnectionState = smartLink.ConnectionState;
        }

        /// <summary>
        /// Asks first; on yes stops the countdown, closes the session and shows the SmartLink list.
        /// </summary>
        private async void OnDisconnect()
        {
            // Does nothing unless connected, so no question is shown when there is nothing to
            // close.
            if (ConnectionState != SLConnectionStateEnum.Connected)
            {
                return;
            }

            var disconnect = await ShowQuestion(AppLocalization.Warning, AppLocalization.AreYouSureWantToDisconnect,
                                                AppLocalization.Ok, AppLocalization.Cancel);
            if (!disconnect)
            {
                return;
            }

            // The countdown is stopped before disconnecting; the null check covers an OMRService
            // that was never initialized.
            OMRService.Instance?.Stop();
            SmartLink.Instance.Disconnect();
            // RootPage mode replaces the whole stack and disposes the pages left behind, so the
            // user cannot go back to a page of the closed connection.
            NavigateTo(PageNavigation.DevicesListPage, NavigationModeEnum.RootPage, AppLocalization.ConnectToSmartLink);
        }
    }
}
