/*
 * Reads the connected SmartLink's firmware version and serial number, then checks for a newer
 * firmware online, downloads it and starts the upgrade. Both device reads are sent as commands on
 * the shared SmartLink instance, and their results come back through OnSmartLinkOperationResult,
 * which fills the two properties. The upgrade command needs both values. The reset command works
 * on the upgrade process object created by the most recent upgrade start.
 */
using System;
using System.Windows.Input;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Core.ViewModels
{
    public class FirmwareUpgradeViewModel : BaseViewModel, ISLOperationCallback
    {

		/// <summary>
		/// Created anew on each upgrade start and reused by OnResetSL.
		/// </summary>
		private SLUpgradeProcess _process;

		#region PROPERTIES

		public string FirmwareVersion
        {
	        get => Get<string>("", "FirmwareVersion");
	        set => Set(value, "FirmwareVersion");
		}

		public string SerialNumber
		{
			get => Get<string>("", "SerialNumber");
			set => Set(value, "SerialNumber");
		}

		public string WebFirmwareVersion
		{
			get => Get<string>("", "WebFirmwareVersion");
			set => Set(value, "WebFirmwareVersion");
		}

		#endregion

		#region COMMANDS

		public ICommand StartUpgradeCommand => MakeCommand(OnStartUpgradeFirmware);



		public ICommand ResetCommand => MakeCommand(OnResetSL);

		#endregion

		#region CONSTRUCTOR ================================
		public FirmwareUpgradeViewModel()
        {
	        // When the firmware version is already cached on the shared device instance, it is
	        // shown at once; the device is still asked, for the serial number as well.
	        if (string.IsNullOrEmpty(SmartLink.Instance.FirmwareVersion))
	        {
		        ReadSLInfo();
		        return;
	        }
	        FirmwareVersion = SmartLink.Instance.FirmwareVersion;
	        ReadSLInfo();
        }
		#endregion


		private void ReadSLInfo()
		{
			ShowLoading("Read SmartLink information...");
			try
			{
				var dataTypeFirmwareVersion = new DataTypeFirmwareVersion
				{
					DataId = (byte)SLConfigurationEnum.FirmwareVersion
				};
				// The firmware version command is looked up by name on the configuration
				// interface, with a data type that carries its id. The serial number command uses
				// the enum overload. Both are executed back to back, and this view model is set as
				// the callback for each.
				var cmdFirmwareVersion = SmartLink.Instance
					.GetCommand(SLConfigurationEnum.FirmwareVersion.ToString(), SLInterfaceEnum.CONFIGURATION, dataTypeFirmwareVersion);
				cmdFirmwareVersion.OperationCallback = this;
				SmartLink.Instance.Execute(cmdFirmwareVersion);

				var cmdSerialNumber = SmartLink.Instance.GetCommand(SLConfigurationEnum.SerialNumber, null);
				cmdSerialNumber.OperationCallback = this;
				SmartLink.Instance.Execute(cmdSerialNumber);
			}
			catch (Exception e)
			{
				Logger.Instance.Error($"Error occured. Description: {e}");
				HideLoading();
			}
		}

        private async void OnStartUpgradeFirmware()
        {
	        // Does nothing until both device reads have been answered.
	        if (string.IsNullOrEmpty(SerialNumber) || string.IsNullOrEmpty(FirmwareVersion))
	        {
		        return;
	        }

	        ShowLoading("Checking for updates...");
	        try
	        {
				_process = new SLUpgradeProcess();
				var response = await _process.FirmwareVersionInfo(SerialNumber, FirmwareVersion);

				// The version number returned by the web lookup is shown before the download
				// starts, and the loading indicator is hidden so the download runs without it.
				WebFirmwareVersion = response.Key.ToString();
				HideLoading();

				await _process.DownloadFirmwareFile(response.Path);
				_process.Start();
	        }
	        catch (Exception e)
	        {
		        Logger.Instance.Error($"Error occured. Description: {e}");
		        HideLoading();
	        }
        }

		private void OnResetSL()
        {
	        try
	        {
		        _process.ResetSmartLink();
	        }
	        catch (Exception e)
	        {
				Logger.Instance.Error($"Error occured. Description: {e}");
			}
        }

		public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
	        // Hides the loading indicator for every result that arrives, including failed ones.
	        HideLoading();
	        if (operationResult.IsOk && !operationResult.IsNegativeResponse)
	        {
		        var firmwareCommand = operationResult.SmartLinkCommand as SLCmdFirmwareVersion;
		        if (firmwareCommand != null)
		        {
			        // Overwrites any value taken from the device cache in the constructor, using
			        // the integer form of the version as text.
			        FirmwareVersion = firmwareCommand.Result.VersionInt.ToString();
			        return;
		        }

		        var snCommand = operationResult.SmartLinkCommand as SLCmdSerialNumber;
		        if (snCommand != null)
		        {
					SerialNumber = snCommand.Result.SerialNumber;
		        }
	        }
        }
	}
}
