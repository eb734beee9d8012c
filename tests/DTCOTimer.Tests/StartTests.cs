/*
 * Starts the app process, once fresh and once again on the same home folder, and checks the
 * first-start flow and sleep and resume through the screen and the log.
 */
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Job 1: the splash, the licence on the first start, the list after it, and sleep and resume.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheLicenceAndLaterStartsGoStraightToTheList()
        {
            string home;
            using (var app = AppProcess.Start())
            {
                home = app.Home;
                Assert.Contains("== Licence Agreement ==", app.LastScreen);
                Assert.Contains("provided as it is", app.LastScreen);

                var list = app.Tap("button: Accept");
                Assert.Contains("0: SmartLink 1001", list);
            }

            // Restarting on the same home keeps the accepted licence, so the list shows at once.
            using (var app = AppProcess.Start(home))
            {
                Assert.DoesNotContain("Licence", app.LastScreen);
                Assert.Contains("0: SmartLink 1001", app.LastScreen);
            }
        }

        [Fact]
        public void SleepStopsTheCountdownAndWorkersAndResumeRestartsTheWorkers()
        {
            using (var app = AppProcess.Connected())
            {
                app.Tap("button: START");
                app.WaitFor("ring: ");

                app.Run("sleep");
                Assert.Contains("Stop WATCHDOG THREAD", app.Log);
                Assert.Contains("Stop QUEUE THREAD", app.Log);

                var screen = app.Run("resume");
                Assert.Contains("button: START", screen);
                app.WaitFor("image: slConnectedState.png");
                // "Start QUEUE THREAD" is logged once on connecting and once more on resume.
                Assert.Equal(2, Count(app.Log, "Start QUEUE THREAD"));
            }
        }

        /// <summary>
        /// Splitting on the part gives one more piece than there are matches; "aXbX" splits on "X"
        /// into three pieces, so 2.
        /// </summary>
        private static int Count(string text, string part) => text.Split(part).Length - 1;
    }
}
