/*
 * Checks that settings and the language choice survive, mostly by driving the app process. One
 * test works on the in-process app instead, writing straight into its database before building the
 * languages view model.
 */
using System.Linq;
using DTCOTimer.Core.Data;
using DTCOTimer.Core.ViewModels;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Jobs 6 and 7: settings and languages.
    /// </summary>
    [Collection(Platform.Name)]
    public class SettingsTests
    {
        [Fact]
        public void SoundSettingIsKeptAndSilencesTheCountdown()
        {
            using (var app = AppProcess.Connected())
            {
                app.Tap("toolbar: Gear");
                // The sound switch starts on; tapping it turns it off.
                Assert.Contains("switch: off", app.Tap("switch: on"));
                app.Run("back");

                // Reopening settings after going back shows the switch still off, so the choice
                // was stored.
                Assert.Contains("switch: off", app.Tap("toolbar: Gear"));
                app.Run("back");

                app.Tap("button: START");
                app.WaitFor("ring: ");
                // With sound off the countdown runs without any MediaPlayer line in the log.
                Assert.DoesNotContain("MediaPlayer", app.Log);
            }
        }

        [Fact]
        public void AdapterInformationIsReadAndKeptForLater()
        {
            using (var app = AppProcess.Connected())
            {
                var settings = app.Tap("toolbar: Gear");
                // The serial and version numbers appear only once the adapter has answered, hence
                // the wait.
                Assert.Contains("SL1001000001", app.WaitFor("1381.2051.0100"));
                Assert.Contains("3.0.4", app.LastScreen);

                app.Run("device SmartLink 1001 off");
                app.WaitFor("image: slDisconnectedState.png");
                app.Run("back");
                app.Tap("button: Reconnect");
                var stored = app.Tap("toolbar: Gear");
                // After the link drops and comes back, they show as soon as settings opens,
                // without waiting, so they were kept.
                Assert.Contains("SL1001000001", stored);
                Assert.Contains("1381.2051.0100", stored);

                var firmware = app.Tap("Version");
                Assert.Contains("Web version", firmware);
            }
        }

        [Fact]
        public void PickedLanguageIsKeptAndMarked()
        {
            using (var app = AppProcess.Start())
            {
                app.Tap("button: Accept");
                app.Tap("toolbar: Gear");
                app.Tap("Language");
                // English, at list index 18, is marked by default.
                Assert.Contains("18: image: flag_UK.png | English | ✓", app.LastScreen);

                app.Run($"pick {app.Number("list")} 3");
                Assert.Contains("To apply new language app will be reloaded.", app.LastScreen);
                // Picking a language asks to reload the app; Cancel keeps the old choice.
                app.Run("answer Cancel");

                app.Run($"pick {app.Number("list")} 2");
                // OK reloads the app, which comes back to the SmartLink list.
                Assert.Contains("0: SmartLink 1001", app.Run("answer OK"));

                app.Tap("toolbar: Gear");
                var languages = app.Tap("Language");
                Assert.Contains("2: image: flag_DE.png | German | ✓", languages);
                // Exactly one language carries the check mark.
                Assert.Single(languages.Split('\n'), line => line.Contains("✓"));
            }
        }

        [Fact]
        public void KeptLanguageOutsideTheListLeavesEnglishMarked()
        {
            // InitApp builds the app in a new home, so App.DbConnection exists for the repository.
            Platform.InitApp();
            using (var repository = new AppConfigRepository(App.DbConnection))
            {
                var config = repository.Get();
                config.Language = "ja";
                repository.Save(config);
            }

            using (var viewModel = new LanguagesViewModel())
            {
                // A stored language that is not in the list leaves English (code "UK") as the one
                // selected.
                Assert.Equal("UK", viewModel.LanguagesCollection.Single(language => language.IsSelected).Code);
            }
        }
    }
}
