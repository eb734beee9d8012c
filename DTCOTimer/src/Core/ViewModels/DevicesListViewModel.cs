/*
 * Shows the SmartLink Bluetooth devices found and passes the one the user taps on to the
 * connection page. On appearing it subscribes to device-found and connection-state messages, and
 * it fetches the list through SmartLink.GetListAsync when Bluetooth is on. Both subscriptions are
 * dropped on disappearing. A null or empty list sets NotFound with a plug-in hint, while a
 * non-empty list sets Normal. The chosen device is stored in the SmartLink singleton before
 * navigation, and the connection page reads it from there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DTCOTimer.Core;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.ViewModels
{
    public class DevicesListViewModel: BaseViewModel
    {
        #region Properties

        public List<IBluetoothDevice> Devices
        {
            get { return Get<List<IBluetoothDevice>>(() => new List<IBluetoothDevice>()); }
            set { Set(value); }
        }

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

        /// <summary>
        /// Set back to false at the end of OnReconnect, whether or not Bluetooth turned out to be
        /// enabled.
        /// </summary>
        public bool IsListRefreshing
        {
            get { return Get(() => false); }
            set { Set(value); }
        }

        #endregion Properties

        #region ICommand

        public ICommand GoPreferencesCommand => MakeNavigateToCommand(PageNavigation.PreferencesPage,
                                                                    NavigationModeEnum.Normal,
                                                                    AppLocalization.Settings);

        public ICommand SelectSmartlinkCommand =>
        MakeCommand<object>(OnSmartlinkSelected);

        public ICommand ReconnectCommand =>
            MakeCommand(OnReconnect);

        #endregion ICommand

        #region Localization

        public string BtnReconnect => AppLocalization.Reconnect;

        #endregion Localization

        #region Constructor

        public DevicesListViewModel()
        {
            State = PageStateEnum.Normal;
        }

        #endregion Constructor

        #region Events

        public override async Task OnPageAppearing()
        {
            MessagingCenter.Subscribe<SLOperationResult, object>(this, Variables.SL_SMARTLINK_FOUND, SmartLinksFound);
            MessagingCenter.Subscribe<SLOperationResult, SLConnectionStateEnum>(this, Variables.SL_CONNECTION_STATE, ConnectionStateChanged);
            
            // With Bluetooth off, no scan is attempted and the page shows the not-enabled message
            // instead.
            if(await BluetoothService.Instance.IsBluetoothEnabled())
            {
                await CheckDevices();
            }
            else
            {
                SetPageState(PageStateEnum.NotFound, AppLocalization.BluetoothNotEnabled);
            }
        }

        public override Task OnPageDisappearing()
        {
            MessagingCenter.Unsubscribe<SLOperationResult, object>(this, Variables.SL_SMARTLINK_FOUND);
            MessagingCenter.Unsubscribe<SLOperationResult, SLConnectionStateEnum>(this, Variables.SL_CONNECTION_STATE);
            return base.OnPageDisappearing();
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Only a value that is a List&lt;IBluetoothDevice&gt; replaces Devices. A null value or
        /// any other type leaves the current list and state as they are.
        /// </summary>
        private void SmartLinksFound(SLOperationResult operationResult, object value)
        {
            ShowLoading();
            if (value != null)
            {
                var result = value as List<IBluetoothDevice>;
                if (result != null)
                {
                    Devices = result;
                    State = PageStateEnum.Normal;
                }
            }
            HideLoading();
        }

        /// <summary>
        /// A successful result changes the page only when it carries BLUETOOTH_NOT_ENABLE. Any
        /// failed or negative result triggers a fresh device scan.
        /// </summary>
        private async void ConnectionStateChanged(SLOperationResult operationResult, SLConnectionStateEnum connectionState)
        {
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                if (operationResult.BluetoothErrorCode == BluetoothErrorEnum.BLUETOOTH_NOT_ENABLE)
                {
                    SetPageState(PageStateEnum.NotFound, AppLocalization.BluetoothNotEnabled);
                }
            }
            else
            {
                await CheckDevices();
            }
        }

        /// <summary>
        /// The command parameter arrives as object, so any item that is not an IBluetoothDevice is
        /// ignored.
        /// </summary>
        private void OnSmartlinkSelected(object device)
        {
            if (device is IBluetoothDevice dev)
            {
                SmartLink.Instance.SetSmartLinkDevice(dev);
                NavigateTo(PageNavigation.DeviceConnectionPage,
                          NavigationModeEnum.Normal,
                          AppLocalization.ConnectToSmartLink);
            }
        }

        private async void OnReconnect()
        {
            if(await BluetoothService.Instance.IsBluetoothEnabled())
            {
                await CheckDevices();
            }
            else
            {
                SetPageState(PageStateEnum.NotFound, AppLocalization.BluetoothNotEnabled);
            }

            IsListRefreshing = false;
        }

        /// <summary>
        /// Devices is assigned before the check, so a null or empty result both clears the list and
        /// shows SmartLinkNotFound with PleasePlugInSmartlink.
        /// </summary>
        private async Task CheckDevices()
        {
            Devices = await SmartLink.Instance.GetListAsync();
            if (Devices == null || Devices.Count == 0)
            {
                SetPageState(PageStateEnum.NotFound, AppLocalization.SmartLinkNotFound, AppLocalization.PleasePlugInSmartlink);
            }
            else
            {
                SetPageState(PageStateEnum.Normal);
            }
        }

        /// <summary>
        /// The empty defaults clear the previous message and hint whenever only a state is passed.
        /// </summary>
        private void SetPageState(PageStateEnum pageState, string msg = "", string hint = "")
        {
            State = pageState;
            StatusMessage = msg;
            StatusHint = hint;
        }
        #endregion Methods
    }
}
