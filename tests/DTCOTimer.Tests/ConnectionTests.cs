using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Jobs 2, 3 and 4: the SmartLink list, the PIN connection and the status bar, against the
    /// SmartLink device stand-in.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void ListShowsOnlySmartLinksAndSaysWhenBluetoothIsOff()
        {
            using (var app = AppProcess.Start())
            {
                // Accepting the licence lands on the list, so the screen returned by the tap
                // already holds the paired devices.
                var list = app.Tap("button: Accept");
                Assert.Contains("0: SmartLink 1001", list);
                Assert.Contains("1: SmartLink 2002", list);
                Assert.DoesNotContain("Car Audio", list);

                app.Run("bluetooth off");
                // With Bluetooth off, a refresh of the list shows the enable prompt in place of
                // devices.
                Assert.Contains("Please, enable bluetooth.", app.Run($"refresh {app.Number("list")}"));

                app.Run("bluetooth on");
                Assert.Contains("0: SmartLink 1001", app.Tap("button: Reconnect"));
            }
        }

        [Fact]
        public void ListSaysWhenNoSmartLinkIsPaired()
        {
            var devices = Path.Combine(Directory.CreateTempSubdirectory("dtcotimer-").FullName, "devices.json");
            File.WriteAllText(devices, "[{\"name\": \"Car Audio\", \"address\": \"00:11:22:33:44:55\", \"pin\": \"0000\"}]");

            using (var app = AppProcess.Start(null, new Dictionary<string, string> { ["SMARTLINK_DEVICES"] = devices }))
            {
                var screen = app.Tap("button: Accept");
                Assert.Contains("SmartLink device not found", screen);
                Assert.Contains("Please turn on your smartlink device", screen);
                // With no SmartLink paired, the screen offers Reconnect in place of a list.
                Assert.Contains("button: Reconnect", screen);
            }
        }

        [Fact]
        public void PinIsCheckedThenTheAdapterDecidesAndTheRightPinIsKept()
        {
            using (var app = AppProcess.Start())
            {
                app.Tap("button: Accept");
                var pinPage = app.Run($"pick {app.Number("list")} 1");
                Assert.Contains("SmartLink 2002", pinPage);

                // A five-digit PIN is refused by the app itself ("Wrong pin"), and the log shows
                // nothing reached the adapter.
                Assert.Contains("Wrong pin", app.Run($"type {app.Number("entry")} 12345"));
                Assert.DoesNotContain("connected to SmartLink", app.Log);

                // A six-digit but wrong PIN reaches the adapter, whose error text is "Wrong Pin"
                // with a capital P.
                Assert.Contains("Wrong Pin", app.Run($"type {app.Number("entry")} 123456"));

                app.Run($"type {app.Number("entry")} 654321");
                app.WaitFor("== DTCO TIMER ==");

                app.Tap("image: slConnectedState.png");
                Assert.Contains("Do you want to close session and stop timer?", app.LastScreen);
                app.Run("answer OK");
                var again = app.Run($"pick {app.Number("list")} 1");
                // Reopening the same SmartLink shows the PIN that worked already filled in.
                Assert.Contains("entry: 654321", again);

                // The close never reached the adapter, so its session is still open: the app
                // closes it by force and asks for a token again.
                app.Tap("button: Submit");
                app.WaitFor("== DTCO TIMER ==");

                // Once more with the PIN typed with a space: the new token is asked with its digits.
                app.Tap("image: slConnectedState.png");
                app.Run("answer OK");
                app.Run($"pick {app.Number("list")} 1");
                app.Run($"type {app.Number("entry")} 654 321");
                app.WaitFor("== DTCO TIMER ==");
            }
        }

        [Fact]
        public void StatusBarFollowsTheAdapter()
        {
            using (var app = AppProcess.Connected())
            {
                Assert.Contains("image: CardON.png", app.LastScreen);
                // The Connected fixture leaves a driver card inserted, so the card image and
                // driver name show, with the rest status.
                Assert.Contains("Muller", app.LastScreen);
                Assert.Contains("Hans Peter", app.LastScreen);
                Assert.Contains("image: StatusRest.png", app.LastScreen);

                app.Run("device SmartLink 1001 activity 2");
                app.WaitFor("image: StatusWork.png");

                app.Run("device SmartLink 1001 card 0");
                var screen = app.WaitFor("image: CardOFF.png");
                // Once the card is pulled, the driver name is cleared as well as the card image
                // swapped.
                Assert.DoesNotContain("Muller", screen);

                app.Run("device SmartLink 1001 off");
                app.WaitFor("image: slDisconnectedState.png");
            }
        }
    }
}
