/*
 * Polls the SmartLink adapter in the background. Run starts Execute on the thread pool, and Stop
 * cancels it through the shared token source. Every two seconds, while Bluetooth is connected, the
 * loop queues card, activity and time reads through SmartLink. Time replies come back to
 * OnSmartLinkOperationResult, which broadcasts the time text with MessagingCenter. WatchDogThread
 * exposes whichever implementation is registered for IWatchDogThread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    /// <summary>
    /// While the adapter is connected, asks it every few seconds for the card slot, the driver
    /// activity and the tachograph time, so a pulled card or a lost link is seen.
    /// </summary>
    public abstract class WatchDogThreadBase : IWatchDogThread, ISLOperationCallback
    {
        private const int INTERVAL_MILLISECONDS = 2000;

        protected CancellationTokenSource _cancellationTokenSource;
        protected bool _isRunning;

        public virtual void Run()
        {
            // A Run call while the loop is marked running returns without starting a second loop.
            if (_isRunning) { return; }

            // Each start gets a new source, because a cancelled source cannot be reset and reused.
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            Logger.Instance.Info("Start WATCHDOG THREAD");
            // This is not awaited, so Run returns at once, and errors in the loop are handled
            // inside Execute.
            Task.Run(() => Execute(token));

            _isRunning = true;
        }

        public void Stop()
        {
            if (_cancellationTokenSource != null)
            {
                Logger.Instance.Info("Stop WATCHDOG THREAD");
                _cancellationTokenSource.Cancel();
            }
            // The flag is cleared even when Run never ran. The next Run then builds a fresh token
            // source.
            _isRunning = false;
        }

        private async Task Execute(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // The delay comes first, so the first poll happens two seconds after Run.
                    // Cancelling during the wait throws OperationCanceledException, which ends the
                    // loop quietly.
                    await Task.Delay(INTERVAL_MILLISECONDS, token);

                    // While there is no connection the loop only waits again, so nothing is
                    // queued.
                    if (BluetoothService.Instance.IsConnected)
                    {
                        SmartLink.Instance.ReadDriverCard();
                        SmartLink.Instance.ReadDriverActivity();

                        var timeDate = SmartLink.Instance.GetCommand(SLCmdRDBIDictionaryEnum.TimeDate);
                        // Pointing the callback here makes this command's reply come back to
                        // OnSmartLinkOperationResult below.
                        timeDate.OperationCallback = this;
                        SmartLink.Instance.Execute(timeDate);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Error occured. Description: {e}");
                // Any other error ends the loop and clears the flag, so a later Run can start it
                // again.
                _isRunning = false;
            }
        }

        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            // Only a positive, parsed reply to a time-date command is broadcast. Errors, negative
            // responses and other commands are dropped, and the null check skips a Result that was
            // never set.
            if (operationResult.IsOk && !operationResult.IsNegativeResponse
                && operationResult.SmartLinkCommand is SLCmdTimeDate timeDate && timeDate.Result != null)
            {
                // The result object is the sender, and the argument is the Result's CmdResult
                // text.
                MessagingCenter.Send(operationResult, Variables.SL_DTCO_DATETIME, timeDate.Result.CmdResult);
            }
        }
    }

    /// <summary>
    /// Gives access to the IWatchDogThread that Xamarin.Forms DependencyService resolves once, in
    /// the static constructor.
    /// </summary>
    public class WatchDogThread
    {
        private static IWatchDogThread _instance;

        public static IWatchDogThread Instance => _instance;

        /// <summary>
        /// This resolves once, on first use of the class. It therefore has to come after
        /// MainActivity's registration, or Instance stays whatever DependencyService returned then.
        /// </summary>
        static WatchDogThread() => _instance = DependencyService.Get<IWatchDogThread>();
    }
}
