using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    /// <summary>
    /// Runs a background loop that sends queued SmartLink commands one at a time and sorts each
    /// result into delivered, requeued or passed back to the command as an error.
    /// </summary>
    public abstract class CmdQueueThreadBase : ICmdQueueThread, ISLOperationCallback
    {
        protected CancellationTokenSource _cancellationTokenSource;
        protected CancellationToken _cancellationToken;
        protected SLCmdBase _currCmd;
        protected bool _isRunning;

        public virtual void Run()
        {
            // A second Run while running would start a second loop that pulls from the same shared
            // queue.
            if (_isRunning) { return; }

            var smartLinkCmdQueue = SmartLinkCmdQueue.Instance;
            // Commands left in the shared queue from an earlier run are dropped before the new
            // loop starts.
            smartLinkCmdQueue.Clear();

            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;

            Logger.Instance.Info("Start QUEUE THREAD");
            // Not awaited, so Run returns at once. _isRunning is set only after the task has been
            // started. The loop gets the token of this Run, so a Stop followed soon by a new Run
            // still ends it and leaves the new loop alone.
            var cancellationToken = _cancellationToken;
            Task.Run(() => Execute(cancellationToken));

            _isRunning = true;
        }

        public void Stop()
        {
            // Before the first Run the token is default and cannot be cancelled, so Stop only
            // clears the flag.
            if (_cancellationToken.CanBeCanceled)
            {
                Logger.Instance.Info("Stop QUEUE THREAD");
                _cancellationTokenSource.Cancel();
            }
            _isRunning = false;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            try
            {
                while (true)
                {
                    // Cancellation is checked once per pass, so Stop takes effect after at most
                    // one send and one 200 ms wait.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // A loop left from before a new Run does not clear the new loop's flag.
                        if (cancellationToken == _cancellationToken) { _isRunning = false; }
                        break;
                    }

                    // если Probe не занят и очередь SmartLink не пуста
                    var smartLinkCmdQueue = SmartLinkCmdQueue.Instance;
                    // A command is pulled only while the Bluetooth service is idle, so at most one
                    // command is in flight at a time.
                    if (!BluetoothService.Instance.IsBusy && smartLinkCmdQueue.Count > 0)
                    {
                        _currCmd = smartLinkCmdQueue.Pull();
                        // The result comes back through OnSmartLinkOperationResult with this
                        // object as the callback, and _currCmd is the command it applies to.
                        await BluetoothService.Instance.Process(_currCmd, this);
                    }

                    // Polling interval. An empty queue costs one check every 200 ms.
                    await Task.Delay(200);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop for good, and only a new Run restarts it.
                Logger.Instance.Error($"Error occured. Description: {e}");
                _isRunning = false;
            }
        }

        /// <summary>
        /// The order of checks matters. Success goes to the command first, then a reply to another
        /// command is requeued, then Bluetooth, SmartLink and negative-response errors are checked
        /// in turn.
        /// </summary>
        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                _currCmd.OnSmartLinkOperationResult(operationResult);
                return;
            }

            // A reply that did not match the sent command (IsMartianResponse) is not an answer, so
            // the same command goes back into the queue.
            if (!operationResult.IsOk && operationResult.IsMartianResponse)
            {
                SmartLinkCmdQueue.Instance.Insert(operationResult.SmartLinkCommand);
                return;
            }

            // BluetoothErrors
            if (BluetoothErrorEnum.NO_ERROR != operationResult.BluetoothErrorCode)
            {
                // Any Bluetooth code other than NO_ERROR is handled here and
                // stops the later checks.
                HandleBluetoothErrors(operationResult);
            }
            // SmartLink Response Errors. Use Specific Functionality for slErrors
            else if (SLErrorCodeEnum.NO_ERROR != operationResult.SmartLinkErrorCode)
            {
                HandleSmartLinkErrors(operationResult);
            }
            // SmartLink NegativeResponse Errors. Operation Status checker
            else if (default(SLNegativeResponseEnum) != operationResult.NegativeResponseCode)
            {
                // A result that fits none of these branches is dropped, and the command's callback
                // is never called.
                HandleSmartLinkNegativeResponse(operationResult);
            }
        }

        /// <summary>
        /// Codes not listed here are swallowed with no callback to the command.
        /// </summary>
        private void HandleBluetoothErrors(SLOperationResult operationResult)
        {
            switch (operationResult.BluetoothErrorCode)
            {
                case BluetoothErrorEnum.BLUETOOTH_NOT_ENABLE:
                case BluetoothErrorEnum.BLUETOOTH_NOT_CONNECTED:
                case BluetoothErrorEnum.BLUETOOTH_CONNECTION_LOST:
                case BluetoothErrorEnum.BLUETOOTH_CONNECTION_FAILED:
                case BluetoothErrorEnum.BLUETOOTH_DEVICE_NOT_FOUND:
                case BluetoothErrorEnum.GENERAL_ERROR:
                    _currCmd.OnSmartLinkOperationResult(operationResult);
                    break;
            }
        }

        private void HandleSmartLinkErrors(SLOperationResult operationResult)
        {
            switch (operationResult.SmartLinkErrorCode)
            {
                // do not try resending
                case SLErrorCodeEnum.INVALID_PIN:
                // These errors would repeat on a resend, so the command receives the failure.
                case SLErrorCodeEnum.OTHER_SESSION_ACTIVE:
                case SLErrorCodeEnum.TOKEN_ERROR:
                case SLErrorCodeEnum.INVALID_TOKEN_ID:
                    _currCmd.OnSmartLinkOperationResult(operationResult);
                    break;

                // put last command to the top of the queue
                case SLErrorCodeEnum.RESEND_BLOCK:
                // These errors are temporary. Insert puts the command back into the queue, and
                // codes not listed are ignored.
                case SLErrorCodeEnum.SMARTLINK_BUSY:
                case SLErrorCodeEnum.COMMAND_TIMEOUT:
                    SmartLinkCmdQueue.Instance.Insert(operationResult.SmartLinkCommand);
                    break;
            }
        }

        private void HandleSmartLinkNegativeResponse(SLOperationResult operationResult)
        {
            // put last command to the top of the queue
            if (SLNegativeResponseEnum.BusyRepeatRequest == operationResult.NegativeResponseCode)
            {
                // The device asked for a repeat, so the command is queued again and its callback
                // is not called.
                SmartLinkCmdQueue.Instance.Insert(operationResult.SmartLinkCommand);
            }
            else
            {
                // add specific functionality here, return callback
                _currCmd.OnSmartLinkOperationResult(operationResult);
            }
        }
    }

    /// <summary>
    /// Gives access to the ICmdQueueThread that Xamarin.Forms DependencyService resolves once, in
    /// the static constructor.
    /// </summary>
    public class CmdQueueThread
    {
        private static ICmdQueueThread _instance;

        public static ICmdQueueThread Instance => _instance;

        static CmdQueueThread() => _instance = DependencyService.Get<ICmdQueueThread>();
    }
}
