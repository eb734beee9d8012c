/*
 * Integration and unit tests for the firmware upgrade. The first two tests launch the app against
 * an HTTP address taken from FW_UPGRADE_HOST: one starts FirmwareServer.dll there, the other
 * leaves that port unused. The last two tests drive SLUpgradeProcess directly and inspect the
 * singleton SmartLinkCmdQueue. They check which commands a download, an image check or a failed
 * step puts on that queue. Each of those two tests clears the queue first, because the instance is
 * shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Job 8: the firmware upgrade against the firmware service stand-in, and the image check.
    /// </summary>
    [Collection(Platform.Name)]
    public class UpgradeTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port. The listener is stopped
        /// again so the caller can hand that port to a server or leave it empty.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void UpgradeSendsTheNewFirmwareAndTheAdapterKeepsItsVersion()
        {
            var port = FreePort();
            var server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(AppContext.BaseDirectory, "FirmwareServer.dll")}\" --port {port} --version 200")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            try
            {
                // Blocks until the server writes its first line of output, so the app is not
                // launched before the server has printed anything.
                server.StandardOutput.ReadLine();
                var environment = new Dictionary<string, string> { ["FW_UPGRADE_HOST"] = $"http://127.0.0.1:{port}" };
                using (var app = AppProcess.Connected(environment))
                {
                    app.Tap("toolbar: Gear");
                    app.Tap("Version");
                    var page = app.WaitFor("SL1001000001");
                    // The adapter reports version 100 before the upgrade, while the server was
                    // started with --version 200.
                    Assert.Contains("100", page);

                    app.Tap("button: Start");
                    app.WaitFor("200");
                    // Two back steps return to the start screen so that reopening the settings
                    // page reads the adapter's version again.
                    app.Run("back");
                    app.Run("back");
                    app.Tap("toolbar: Gear");
                    var settings = app.WaitFor("\n200\n", 15);
                    // The settings page is expected to show today's date in dd.MM.yyyy form next
                    // to the new version.
                    Assert.Contains(DateTime.Now.ToString("dd.MM.yyyy"), settings);
                }
            }
            finally
            {
                server.Kill();
                server.Dispose();
            }
        }

        [Fact]
        public void WithoutTheServiceStartAndResetEndQuietly()
        {
            // Nothing listens on the freshly freed port, so every request to the upgrade host is
            // refused.
            var environment = new Dictionary<string, string> { ["FW_UPGRADE_HOST"] = $"http://127.0.0.1:{FreePort()}" };
            using (var app = AppProcess.Connected(environment))
            {
                app.Tap("toolbar: Gear");
                app.Tap("Version");
                app.WaitFor("SL1001000001");

                app.Tap("button: Reset");
                // Reset without a downloaded firmware ends with a NullReferenceException in the
                // log rather than on screen.
                Assert.Contains("NullReferenceException", app.Log);

                var screen = app.Tap("button: Start");
                Assert.DoesNotContain("crash", screen);
                Assert.Contains("Connection refused", app.Log);
                // After the refused download, the app stays on the version page, which still
                // offers the Start button.
                Assert.Contains("button: Start", app.LastScreen);
            }
        }

        [Fact]
        public async Task ImageCheckStopsABadImageBeforeAnythingIsSent()
        {
            Platform.Init();
            // The image is a 4-byte header value, a 4-byte length, 16 zero bytes and a 600-byte
            // payload: 4 + 4 + 16 + 600 = 624 bytes in all.
            var payload = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
            byte[] Image(uint magic, int length) => BitConverter.GetBytes(magic)
                .Concat(BitConverter.GetBytes(length))
                .Concat(new byte[16])
                .Concat(payload)
                .ToArray();

            async Task<SLUpgradeProcess> Download(byte[] image)
            {
                var process = new SLUpgradeProcess();
                var listener = new HttpListener();
                var url = $"http://127.0.0.1:{FreePort()}/";
                listener.Prefixes.Add(url);
                listener.Start();
                // The local listener answers exactly one request with the image and then closes
                // the response, which ends the download.
                var serve = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    await context.Response.OutputStream.WriteAsync(image);
                    context.Response.Close();
                });
                await process.DownloadFirmwareFile(url);
                // Awaiting the serve task afterwards surfaces any error from the listener side
                // before the port is released.
                await serve;
                listener.Stop();
                return process;
            }

            var queue = SmartLinkCmdQueue.Instance;
            queue.Clear();

            var wrongMagic = await Download(Image(0x12345678, payload.Length));
            Assert.Throws<BadImageFormatException>(() => wrongMagic.Start());
            var wrongLength = await Download(Image(0xAA55AA55, payload.Length + 1));
            Assert.Throws<BadImageFormatException>(() => wrongLength.Start());
            // An empty queue shows that both rejected images threw in Start before any command was
            // enqueued.
            Assert.Equal(0, queue.Count);

            var good = await Download(Image(0xAA55AA55, payload.Length));
            good.Start();
            // Only bytes 1, 5, 6 and 7 of the first queued command are compared.
            var startUpdate = queue.Pull().GetData();
            // Upgrade interface, id 0, then the 3 blocks of 256 bytes the 624-byte image makes.
            Assert.Equal(new byte[] { 3, 0x00, 0x00, 0x03 }, new[] { startUpdate[1], startUpdate[5], startUpdate[6], startUpdate[7] });
        }

        [Fact]
        public void AFailedStepResetsTheAdapterButAFailedResetIsNotRepeated()
        {
            Platform.Init();
            var queue = SmartLinkCmdQueue.Instance;
            var process = new SLUpgradeProcess();
            queue.Clear();

            var transfer = SmartLink.Instance.GetCommand(SLUpgradeEnum.TransferBlocks.ToString());
            process.OnSmartLinkOperationResult(new SLOperationResult().SetSmartLinkCommand(transfer).SetError(SLErrorCodeEnum.INVALID_TOKEN_ID));
            // A TransferBlocks failure makes the process enqueue an SLCmdResetSmartLink as its
            // next command.
            var reset = Assert.IsType<SLCmdResetSmartLink>(queue.Pull());

            process.OnSmartLinkOperationResult(new SLOperationResult().SetSmartLinkCommand(reset).SetError(SLErrorCodeEnum.INVALID_TOKEN_ID));
            // When the reset itself fails, nothing further is queued, so resets do not loop.
            Assert.Equal(0, queue.Count);
        }
    }
}
