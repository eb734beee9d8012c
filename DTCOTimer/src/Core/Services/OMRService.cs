/*
 * Runs a countdown of three phases, first stop, drive and second stop, with lengths from
 * Variables, and publishes one OMRState per second through MessagingCenter under
 * OMR_STATE_CHANGED. Start sends the state of second 0 at once and then runs a background loop
 * over every second, beeping when the phase changes; Stop or a new Start cancels that loop through
 * the shared CancellationTokenSource. _lock guards the token source and Status so the loop and its
 * callers agree on whether a run is live. GetState works from the second alone, so Start and Stop
 * can send the first and last states directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Extensions;
using DTCOTimer.Core.Utils;
using DTCOTimer.Localization;
using Xamarin.Forms;

namespace DTCOTimer.Core.Services
{
    /// <summary>
    /// The stop, drive, stop countdown. Each second it sends the current OMRState under
    /// Variables.OMR_STATE_CHANGED; the last yellowSeconds of the first stop and of the drive are
    /// the prepare states.
    /// </summary>
    public class OMRService
    {
        /// <summary>
        /// Length of a whole run; the loop sends seconds 0 to TOTAL_SECONDS - 1.
        /// </summary>
        private const int TOTAL_SECONDS = Variables.OMR_STOP1_SECONDS + Variables.OMR_DRIVE_SECONDS + Variables.OMR_STOP2_SECONDS;

        private readonly object _lock = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private bool _isSoundEnabled;
        private int _yellowSeconds;
        /// <summary>
        /// Phase of the last tick, so a sound plays only on a change; Start resets it to null, so
        /// the first tick of a run counts as a change.
        /// </summary>
        private OMRTimerStateEnum? _lastState;

        public static OMRService Instance { get; private set; }

        /// <summary>
        /// Stopped at rest, Started from Start until the first tick, InProcess while the loop runs.
        /// </summary>
        public OMRServiceStatusEnum Status { get; private set; } = OMRServiceStatusEnum.Stopped;

        public static void Init()
        {
            // Only the first call creates the instance; later calls keep it.
            if (Instance == null)
            {
                Instance = new OMRService();
            }
        }

        public void Start(bool isSoundEnabled, int yellowSeconds)
        {
            CancellationToken token;
            lock (_lock)
            {
                // Cancelling the previous source stops an earlier run at its next check or during
                // its delay.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                token = _cancellationTokenSource.Token;
                _isSoundEnabled = isSoundEnabled;
                _yellowSeconds = yellowSeconds;
                _lastState = null;
                Status = OMRServiceStatusEnum.Started;
            }

            // Second 0 is sent at once; the loop sends it again on its first tick, and that tick
            // beeps because _lastState was reset.
            Send(GetState(0, _yellowSeconds));
            // The loop gets the token taken under the lock, not the field, so a later Start cannot
            // keep this run going.
            Task.Run(() => Run(token));
        }

        /// <summary>
        /// Ends a running countdown and sends its last state; does nothing when already stopped.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (Status == OMRServiceStatusEnum.Stopped)
                {
                    return;
                }

                // Cancelling makes the pending Task.Delay throw OperationCanceledException, which
                // Run swallows.
                _cancellationTokenSource?.Cancel();
                Status = OMRServiceStatusEnum.Stopped;
            }

            // Sends the state of the last second, where secondsLeft = TOTAL_SECONDS - second gives
            // 1, so listeners show the end of the run.
            Send(GetState(TOTAL_SECONDS - 1, _yellowSeconds));
        }

        private async Task Run(CancellationToken token)
        {
            try
            {
                for (int second = 0; second < TOTAL_SECONDS; second++)
                {
                    lock (_lock)
                    {
                        // Checked under the lock, so a run cancelled by Stop does not set Status
                        // back to InProcess.
                        if (token.IsCancellationRequested) { return; }
                        Status = OMRServiceStatusEnum.InProcess;
                    }

                    var state = GetState(second, _yellowSeconds);
                    PlaySoundOnChange(state.State);
                    Send(state);

                    // Waiting with the token lets cancellation cut the one-second wait short.
                    await Task.Delay(1000, token);
                }

                lock (_lock)
                {
                    if (token.IsCancellationRequested) { return; }
                    Status = OMRServiceStatusEnum.Stopped;
                }

                // After a full run the last state is sent once more, the same as Stop sends.
                Send(GetState(TOTAL_SECONDS - 1, _yellowSeconds));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Instance.Error($"Error occured. Description: {e}");
            }
        }

        /// <summary>
        /// The state of the given second from the start: its phase, the seconds left of the phase
        /// and the phase length.
        /// </summary>
        internal static OMRState GetState(int second, int yellowSeconds)
        {
            OMRTimerStateEnum state;
            int phaseSeconds;
            int secondsLeft;

            // Example with yellowSeconds 5: second OMR_STOP1_SECONDS - 5 leaves 5 seconds and is
            // already PrepareToDrive, while one second earlier leaves 6 and is StopBefore.
            if (second < Variables.OMR_STOP1_SECONDS)
            {
                phaseSeconds = Variables.OMR_STOP1_SECONDS;
                secondsLeft = phaseSeconds - second;
                state = secondsLeft <= yellowSeconds ? OMRTimerStateEnum.PrepareToDrive : OMRTimerStateEnum.StopBefore;
            }
            else if (second < Variables.OMR_STOP1_SECONDS + Variables.OMR_DRIVE_SECONDS)
            {
                phaseSeconds = Variables.OMR_DRIVE_SECONDS;
                // Counts to the end of the drive from the start of the run, so the first drive
                // second leaves the whole OMR_DRIVE_SECONDS.
                secondsLeft = Variables.OMR_STOP1_SECONDS + phaseSeconds - second;
                state = secondsLeft <= yellowSeconds ? OMRTimerStateEnum.PrepareToStop : OMRTimerStateEnum.Drive;
            }
            else
            {
                phaseSeconds = Variables.OMR_STOP2_SECONDS;
                secondsLeft = TOTAL_SECONDS - second;
                // The second stop has no prepare state; its count runs down to 1 at the last
                // second.
                state = OMRTimerStateEnum.StopAfter;
            }

            string message;
            string colorName;
            string insideColorName;
            switch (state)
            {
                case OMRTimerStateEnum.StopBefore:
                    message = string.Format(AppLocalization.PreparingSeconds, secondsLeft);
                    colorName = Variables.CircleColorRed;
                    insideColorName = Variables.CircleInsideColorRed;
                    break;
                case OMRTimerStateEnum.StopAfter:
                    message = string.Format(AppLocalization.WorkingStateWarning, secondsLeft);
                    colorName = Variables.CircleColorRed;
                    insideColorName = Variables.CircleInsideColorRed;
                    break;
                case OMRTimerStateEnum.Drive:
                    message = state.GetLocalized();
                    colorName = Variables.CircleColorGreen;
                    insideColorName = Variables.CircleInsideColorGreen;
                    break;
                // PrepareToDrive and PrepareToStop share yellow and show their localized enum
                // text.
                default:
                    message = state.GetLocalized();
                    colorName = Variables.CircleColorYellow;
                    insideColorName = Variables.CircleInsideColorYellow;
                    break;
            }

            return new OMRState(state, message, phaseSeconds, GetColor(colorName), GetColor(insideColorName))
            {
                Seconds = secondsLeft
            };
        }

        private void PlaySoundOnChange(OMRTimerStateEnum state)
        {
            // Only a change of phase beeps: the prepare states get BEEP_01, the others BEEP_02,
            // and nothing plays when sound is off.
            if (_lastState == state) { return; }

            _lastState = state;
            if (_isSoundEnabled)
            {
                var isPrepare = state == OMRTimerStateEnum.PrepareToDrive || state == OMRTimerStateEnum.PrepareToStop;
                AppTool.Instance.PlaySound(isPrepare ? Variables.BEEP_01 : Variables.BEEP_02);
            }
        }

        private static Color GetColor(string resourceKey)
        {
            // A missing application, a missing key or a value that is not a Color gives
            // Color.Default instead of throwing.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(resourceKey, out var value) && value is Color color)
            {
                return color;
            }

            return Color.Default;
        }

        private static void Send(OMRState state)
        {
            // MessagingCenter delivers only to subscribers registered for the sender's type, so
            // the sender is an SLOperationResult.
            MessagingCenter.Send(new SLOperationResult().SetData("OMR"), Variables.OMR_STATE_CHANGED, state);
        }
    }
}
