/*
 * Connects to a SmartLink device through BluetoothService, creates commands, queues them on
 * SmartLinkCmdQueue and receives their results as a single shared instance. At construction it
 * maps command names to the SLCmd classes found by reflection, and the GetCommand overloads create
 * one by name, give it the stored session token and this instance as callbacks, and set its
 * interface and payload. ConnectAsync starts the queue thread and queues GetToken;
 * OnSmartLinkConnecting stores the token and starts the watchdog. For card, name and activity
 * reads, Execute saves the caller's callback by command name and puts itself in its place, so
 * results first update this object's state and are broadcast through MessagingCenter, then go on
 * to the saved callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Xamarin.Forms;

using DTCOTimer.Core.Utils;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Interfaces;

using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    public class SmartLink : ISLOperationCallback, ISLStateCallback
    {
        /// <summary>
        /// Instance creates the shared object on first access and returns that same object
        /// afterwards.
        /// </summary>
        private static Lazy<SmartLink> LazyInstance = new Lazy<SmartLink>(() => new SmartLink());

        /// <summary>
        /// Keys are class names with "SLCmd" removed, for example SLCmdGetToken gives "GetToken",
        /// matching the enum names passed through ToString in the GetCommand overloads.
        /// </summary>
        private Dictionary<string, Type> _cmdCollection;
        /// <summary>
        /// Callbacks still waiting, keyed by command name; Add allows at most one per name.
        /// </summary>
        private Dictionary<string, ISLOperationCallback> _operationCallbackColl;
        private SLCmdBase _cmd;

        public static SmartLink Instance { get { return LazyInstance.Value; } }

        public string Name { get; private set; }
        public string Pin { get; private set; }
        public string FirmwareVersion { get; private set; }
        public DataTypeDriverName DriverName { get; set; }
        /// <summary>
        /// Read from AppSession on each access, and 0 while no GetToken result has been stored.
        /// </summary>
        public byte SessionToken { get { return GetSessionToken(); } }
        public SLConnectionStateEnum ConnectionState { get; set; }
        public bool IsCardInserted { get; set; }
        public SLDriverActivityEnum DriverActivity { get; set; } = SLDriverActivityEnum.Unknown;

        public SmartLink()
        {
            // ToDictionary throws if two command classes map to the same name.
            _cmdCollection = GetAssemblyCommands();
            _operationCallbackColl = new Dictionary<string, ISLOperationCallback>();
            DriverName = new DataTypeDriverName();
        }

        public async Task<List<IBluetoothDevice>> GetListAsync()
        {
            return await BluetoothService.Instance.GetPairedDevices(this);
        }

        public async Task ConnectAsync(string pin)
        {
            await BluetoothService.Instance.ConnectToSmartLink(this);

            // If no connection was made, nothing is started or queued here.
            if (BluetoothService.Instance.IsConnected)
            {
                CmdQueueThread.Instance.Run();

                SLCmdBase getToken = null;
                try
                {
                    // The PIN text is turned into bytes and sent as the GetToken payload; a
                    // failure to create the command is only logged.
                    getToken = GetCommand(SLSessionHandlingEnum.GetToken, Helpers.StringToByteArray(pin));
                    _cmd = getToken;
                }
                catch (Exception e)
                {
                    Logger.Instance.Error($"{e}");
                }

                SmartLinkCmdQueue.Instance.Push(getToken);
            }
        }

        public void CloseSession()
        {
            // Unlike ForceCloseSession, a failure to create the command is not caught and reaches
            // the caller.
            var cmd = GetCommand(SLSessionHandlingEnum.CloseSession);
            Execute(cmd);
        }

        public void ForceCloseSession()
        {
            try
            {
                var cmd = GetCommand(SLSessionHandlingEnum.ForceCloseSession);
                Execute(cmd);
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"{e}");
            }
        }

        public void Execute(SLCmdBase cmd)
        {
            // Keeps the last command passed in.
            _cmd = cmd;
            // Only these three reads are routed back through this instance before their result
            // reaches the caller.
            switch (cmd.Name)
            {
                case "TachoCardSlot1":
                case "Driver1Name":
                case "Driver1WorkingState":
                    // Equals is true for any SmartLink, so a command still carrying the default
                    // callback from GetCommand is queued as is; only a callback the caller set is
                    // saved.
                    if (!Equals(cmd.OperationCallback))
                    {
                        // Dictionary.Add throws if a read with the same name is still waiting, so
                        // only one of each read can be pending. Results arrive on the queue
                        // thread, so the callbacks are locked.
                        lock (_operationCallbackColl)
                        {
                            _operationCallbackColl.Add(cmd.Name, cmd.OperationCallback);
                        }

                        // clear callback for command
                        // and set CARD OperationCallback
                        cmd.OperationCallback = this;
                    }
                    break;
            }

            SmartLinkCmdQueue.Instance.Push(cmd);
        }

        public void Disconnect()
        {
            // CloseSession only queues its command, and the disconnect is requested right after
            // without waiting for it.
            CloseSession();
            BluetoothService.Instance.Disconnect(this);
        }

        public void ReadDriverCard(ISLOperationCallback callback = null)
        {
            try
            {
                var cmd = GetCommand(SLCmdRDBIDictionaryEnum.TachoCardSlot1);
                if (callback != null)
                {
                    cmd.OperationCallback = callback;
                }
                Execute(cmd);
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Error occured. Description: {e}");
            }
        }

        public void ReadDriverActivity(ISLOperationCallback callback = null)
        {
            try
            {
                var cmd = GetCommand(SLCmdRDBIDictionaryEnum.Driver1WorkingState);
                if (callback != null)
                {
                    cmd.OperationCallback = callback;
                }
                Execute(cmd);
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Error occured. Description: {e}");
            }
        }

        public void ReadDriverName(ISLOperationCallback callback = null)
        {
            // The name is read only after the last card read reported a driver card.
            if (!IsCardInserted) { return; }

            try
            {
                var cmd = GetCommand(SLCmdRDBIDictionaryEnum.Driver1Name);
                if (callback != null) 
                {
                    cmd.OperationCallback = callback;
                }
                Execute(cmd);
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Error occured. Description: {e}");
            }
        }

        public SLCmdBase GetCommand(string cmdName)
        {
            // An unknown name throws KeyNotFoundException before anything is created.
            if (!_cmdCollection.ContainsKey(cmdName))
            {
                throw new KeyNotFoundException($"SmartLink Command for [{cmdName}] not found");
            }

            SLCmdBase cmd;
            try
            {
                cmd = Activator.CreateInstance(_cmdCollection[cmdName]) as SLCmdBase;
                // The token is copied when the command is created, so commands built before
                // GetToken completes carry 0.
                cmd.SessionToken = SessionToken;
                cmd.OperationCallback = this;
                cmd.StateCallback = this;
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Unable to create instance for {cmdName} Command. ERROR: {e}");
                // Any failure while creating or setting up the command, including a type that does
                // not cast to SLCmdBase, is logged and rethrown as TypeLoadException.
                throw new TypeLoadException($"Unable to create instance for {cmdName} Command");
            }

            return cmd;
        }

        public SLCmdBase GetCommand(SLCmdRDBIDictionaryEnum rdbiCmd, byte[] data = null)
        {
            var smartLinkCmdData = new List<byte>();
            // The enum value is formatted with "x2", so 5 becomes "05", and values above 255 give
            // more digits, before the text is turned into bytes.
            smartLinkCmdData.AddRange(Helpers.HexToByteArray(((int)rdbiCmd).ToString("x2")));

            if (data != null)
            {
                smartLinkCmdData.AddRange(data);
            }

            var cmd = GetCommand(rdbiCmd.ToString());
            cmd.SmartLinkInterface = SLInterfaceEnum.KLINE;
            // Every KLINE read passes the same leading byte 0x22, followed by the identifier bytes
            // and any extra data.
            cmd.SetData(0x22, smartLinkCmdData.ToArray());

            return cmd;
        }

        public SLCmdBase GetCommand(SLConfigurationEnum slConfig, byte[] data = null)
        {
            var cmd = GetCommand(slConfig.ToString());
            cmd.SmartLinkInterface = SLInterfaceEnum.CONFIGURATION;
            // The enum value itself is the leading byte, with the optional data after it.
            cmd.SetData((byte)slConfig, data);

            return cmd;
        }

        public SLCmdBase GetCommand(SLSessionHandlingEnum sessionHandle, byte[] data = null)
        {
            var cmd = GetCommand(sessionHandle.ToString());
            cmd.SmartLinkInterface = SLInterfaceEnum.SESSION_HANDLING;
            cmd.SetData((byte)sessionHandle, data);

            return cmd;
        }

        public SLCmdBase GetCommand(SLUpgradeEnum sLUpgrade, byte[] data = null)
        {
            var cmd = GetCommand(sLUpgrade.ToString());
            cmd.SmartLinkInterface = SLInterfaceEnum.UPGRADE;
            cmd.SetData((byte)sLUpgrade, data);

            return cmd;
        }

        public SLCmdBase GetCommand(string cmdName, SLInterfaceEnum slInterface, DataTypeBase dataType)
        {
            var cmd = GetCommand(cmdName);
            cmd.SmartLinkInterface = slInterface;
            // This overload takes its whole payload from the data type's bytes.
            cmd.SetData(dataType.GetBytes());

            return cmd;
        }

        public void SetSmartLinkDevice(IBluetoothDevice device)
        {
            // A null device leaves Name unchanged but is still passed on to BluetoothService.
            if (device != null)
            {
                Name = device.Name;
            }
            BluetoothService.Instance.SetBluetoothDevice(device);
        }

        #region ISLOperationCallback implementation

        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            // State changes only for successful, non-negative results; every result is still
            // passed on to OperationCallback.
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                // Specific Functionality for each SLCommand
                try
                {
                    var cmdTachoCardSlot1 = operationResult.SmartLinkCommand as SLCmdTachoCardSlot1;
                    if (cmdTachoCardSlot1 != null) 
                    {
                        // Any card type other than DriverCard counts as no card inserted and
                        // clears the stored driver name.
                        IsCardInserted = cmdTachoCardSlot1.Result.CardType == SLTachoCardTypeEnum.DriverCard;
                        if (!IsCardInserted) 
                        {
                            DriverName = new DataTypeDriverName();
                        }

                        // Subscribers get the result as sender and the card flag as argument.
                        MessagingCenter.Send(operationResult, Variables.SL_CARD_INSERTED, IsCardInserted);
                    } 
                    else 
                    {
                        var cmdDriver1Workingstate = operationResult.SmartLinkCommand as SLCmdDriver1WorkingState;
                        if (cmdDriver1Workingstate != null) 
                        {
                            DriverActivity = cmdDriver1Workingstate.Result.DriverActivity;
                            MessagingCenter.Send(operationResult, Variables.SL_DRIVER_ACTIVITY, DriverActivity);
                        } 
                        else 
                        {
                            var cmdDriver1Name = operationResult.SmartLinkCommand as SLCmdDriver1Name;
                            if (cmdDriver1Name != null) 
                            {
                                DriverName = cmdDriver1Name.Result;
                                MessagingCenter.Send(operationResult, Variables.SL_DRIVER_NAME, DriverName);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.Error($"Error occured when try to get command from result. Description: {e}");
                }
            }

            // Callback from Read Tacho Card
            OperationCallback(operationResult);
        }

        public void OnSmartLinkConnecting(SLOperationResult operationResult)
        {
            // Any failed or negative result marks the connection as Disconnected, and the watchdog
            // is not started.
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                var cmdGetToken = operationResult.SmartLinkCommand as SLCmdGetToken;
                if (cmdGetToken != null)
                {
                    // Save current SL session_token
                    AppSession.Set(Variables.SESSION_TOKEN, cmdGetToken.Result);
                }

                ConnectionState = SLConnectionStateEnum.Connected;
                WatchDogThread.Instance.Run();
            }
            else
            {
                ConnectionState = SLConnectionStateEnum.Disconnected;
            }

            MessagingCenter.Send(operationResult, Variables.SL_CONNECTION_STATE, ConnectionState);
        }

        public void OnSmartLinkDisconnected(SLOperationResult operationResult)
        {
            // After this the queue thread must be started again, which ConnectAsync does on the
            // next connection.
            WatchDogThread.Instance.Stop();
            CmdQueueThread.Instance.Stop();

            // Reads still waiting will get no result now, so their callbacks are dropped too.
            lock (_operationCallbackColl)
            {
                _operationCallbackColl.Clear();
            }

            // Card, name and activity fall back to the same values they have before any read.
            IsCardInserted = false;
            ConnectionState = SLConnectionStateEnum.Disconnected;
            DriverName = new DataTypeDriverName();
            DriverActivity = SLDriverActivityEnum.Unknown;
            MessagingCenter.Send(operationResult, Variables.SL_CONNECTION_STATE, ConnectionState);
        }

        public void OnSmartLinkSearched(SLOperationResult operationResult, object value = null)
        {
            // The found device or value is passed on unchanged as the message argument.
            MessagingCenter.Send(operationResult, Variables.SL_SMARTLINK_FOUND, value);
        }

        #endregion

        #region Helper Methods

        private Dictionary<string, Type> GetAssemblyCommands()
        {
            // Only classes whose direct base type is named SLCmdBase and whose name contains
            // "SLCmd" are collected.
            return (from ti in typeof(SLCmdBase).GetTypeInfo().Assembly.DefinedTypes
                    where ti.IsClass && ti.Name.Contains("SLCmd") && ti.BaseType.Name.Equals("SLCmdBase")
                    select ti).ToDictionary(GetTypeName, ti => ti.AsType());
        }

        private string GetTypeName(TypeInfo typeInfo)
        {
            if (typeInfo == null)
            {
                throw new ArgumentNullException(nameof(typeInfo));
            }

            // Removes every "SLCmd" in the name, not only a leading one.
            return typeInfo.Name.Replace("SLCmd", "");
        }

        private byte GetSessionToken()
        {
            var dataTypeGetToken = AppSession.Get(Variables.SESSION_TOKEN) as DataTypeGetToken;
            if (dataTypeGetToken != null)
            {
                return dataTypeGetToken.Token;
            }

            return 0;
        }

        private void OperationCallback(SLOperationResult operationResult)
        {
            // Results for commands with no saved callback are ignored here. The callback is
            // taken under the lock and called outside it.
            ISLOperationCallback operationCallback = null;
            lock (_operationCallbackColl)
            {
                // The callback is removed as it is taken, so each saved callback receives one
                // result, and a later result with the same name finds nothing until Execute saves
                // another.
                if (_operationCallbackColl.ContainsKey(operationResult.SmartLinkCommand.Name))
                {
                    operationCallback = _operationCallbackColl[operationResult.SmartLinkCommand.Name];
                    _operationCallbackColl.Remove(operationResult.SmartLinkCommand.Name);
                }
            }

            if (operationCallback == null) { return; }
            operationCallback.OnSmartLinkOperationResult(operationResult);
        }

        #endregion

        #region Object overrides

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any SmartLink equals any other SmartLink, whatever its state; Execute uses this to
            // tell its own callbacks apart from a caller's.
            if (obj is SmartLink)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return DriverName.GetHashCode();
        }

        #endregion
    }
}
