/*
 * Checks the countdown both in the running app, for colours, sounds and the rules that stop it,
 * and in process, by asking OMRService for the state at given seconds. Ring lines print the
 * seconds left, the percent left and the circle and inside colours.
 */
using DTCOTimer.Core;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using Xamarin.Forms;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Job 5: the countdown on the timer page, its phases and the rules that stop it.
    /// </summary>
    [Collection(Platform.Name)]
    public class TimerTests
    {
        [Fact]
        public void CountdownRunsRedThenYellowWithBeeps()
        {
            using (var app = AppProcess.Connected())
            {
                app.Tap("button: START");
                var screen = app.WaitFor("seconds before start.");
                // The red phase starts at 27 seconds, so the first ring shows a number in the
                // twenties.
                Assert.Matches(@"ring: 2\d \d+% circle #FFD32F2F inside #FFEF9A9A", screen);
                Assert.Contains("MediaPlayer: play sound_11025_01", app.Log);

                screen = app.WaitFor("circle #FFFBC02D inside #FFFFF59D", 20);
                // The yellow phase begins at 10 of 27 seconds: 10/27 is 37%, 9/27 is 33% and 8/27
                // is 29.6%, shown as 29.
                Assert.Matches(@"ring: (10|9|8) (37|33|29)% ", screen);
                Assert.Contains("Please pull over to a safe location.", screen);

                app.Tap("button: STOP");
                app.WaitFor("button: START");
            }
        }

        [Fact]
        public void CountdownNeedsRestAndStopsWhenRestIsLeftInTheFirstStop()
        {
            using (var app = AppProcess.Connected())
            {
                app.Run("device SmartLink 1001 activity 3");
                app.WaitFor("image: StatusDriving.png");
                app.Tap("button: START");
                // While driving, START is refused with an alert asking for rest.
                Assert.Contains("Please stop until your rest activity change.", app.WaitFor("-- alert --"));
                app.Run("answer OK");

                app.Run("device SmartLink 1001 activity 0");
                app.WaitFor("image: StatusRest.png");
                app.Tap("button: START");
                app.WaitFor("ring: ");

                app.Run("device SmartLink 1001 activity 2");
                // Leaving rest during the first stop raises an alert and ends the countdown,
                // bringing START back.
                Assert.Contains("No current activity, please stay \"REST\".", app.WaitFor("-- alert --"));
                app.Run("answer OK");
                Assert.Contains("button: START", app.LastScreen);
            }
        }

        [Fact]
        public void PulledCardOrLostLinkStopsTheCountdown()
        {
            using (var app = AppProcess.Connected())
            {
                app.Tap("button: START");
                app.WaitFor("ring: ");

                app.Run("device SmartLink 1001 card 0");
                var screen = app.WaitFor("Driver card need to be inserted.");
                // Pulling the card stops the countdown, so the ring is gone.
                Assert.DoesNotContain("ring: ", screen);

                app.Run("device SmartLink 1001 card 1");
                // After the card goes back in, Refresh is needed to get START again.
                app.Tap("button: Refresh");
                app.WaitFor("button: START");

                app.Run("device SmartLink 1001 off");
                app.WaitFor("Smartlink was disconnected");
                app.Tap("button: Reconnect");
                app.WaitFor("0: SmartLink 1001");
            }
        }

        [Fact]
        public void PhasesFollowEachOtherWithTheirColoursAndSeconds()
        {
            Platform.InitApp();
            var resources = Application.Current.Resources;

            void Check(int second, OMRTimerStateEnum state, int seconds, int totalSeconds, string colour, string message)
            {
                // The first argument is the second into the countdown; 10 stays the same in every
                // check.
                var omrState = OMRService.GetState(second, 10);
                Assert.Equal(state, omrState.State);
                Assert.Equal(seconds, omrState.Seconds);
                Assert.Equal(totalSeconds, omrState.TotalSeconds);
                Assert.Equal(resources[colour], omrState.CircleColor);
                // The inside colour's key is the circle key's name with "Circle" turned into
                // "CircleInside".
                Assert.Equal(resources[colour.Replace("Circle", "CircleInside")], omrState.InsideColor);
                Assert.StartsWith(message, omrState.StatusMessage);
            }

            Check(0, OMRTimerStateEnum.StopBefore, 27, 27, Variables.CircleColorRed, "You have 27 seconds before start.");
            // StopBefore counts down 27 from second 0, so second 16 leaves 11.
            Check(16, OMRTimerStateEnum.StopBefore, 11, 27, Variables.CircleColorRed, "You have 11 seconds");
            // At second 17, 10 seconds are left and the phase turns yellow to prepare to drive.
            Check(17, OMRTimerStateEnum.PrepareToDrive, 10, 27, Variables.CircleColorYellow, "Please pull over");
            // Drive begins at second 27 with 61 seconds; by second 78, 10 remain and it turns
            // yellow.
            Check(27, OMRTimerStateEnum.Drive, 61, 61, Variables.CircleColorGreen, "Driving...");
            Check(78, OMRTimerStateEnum.PrepareToStop, 10, 61, Variables.CircleColorYellow, "Please prepare to stop.");
            // StopAfter starts at second 88 with 32 seconds; second 119 leaves 1.
            Check(88, OMRTimerStateEnum.StopAfter, 32, 32, Variables.CircleColorRed, "You have 32 seconds left.");
            Check(119, OMRTimerStateEnum.StopAfter, 1, 32, Variables.CircleColorRed, "You have 1 seconds left.");

            var initial = new OMRState();
            // A new OMRState starts red.
            Assert.Equal(resources[Variables.CircleColorRed], initial.CircleColor);
            Assert.Equal(resources[Variables.CircleInsideColorRed], initial.InsideColor);
        }
    }
}
