/*
 * Checks the SmartLink frame format and how replies are handled, calling the app's command
 * classes, queue and Bluetooth service in this process. Frame builds a reference frame: 0x5A, the
 * interface, the session token (0 here), a big-endian data length, the data, then the XOR of every
 * earlier byte. Reply wraps such a frame as an answer to a given command. Nested helpers stand in
 * for the queue loop (QueueThread, which feeds a result as if it had just arrived) and for the
 * state and operation callbacks, which only record what they receive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Services;
using DTCOTimer.Core.Utils;
using DTCOTimer.Droid.Core.BluetoothLib;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// The SmartLink frames and how a reply is sorted and handled, through the app's own command
    /// classes as SmartLink builds them, and the queue loop and Bluetooth link that carry them.
    /// </summary>
    [Collection(Platform.Name)]
    public class ProtocolTests
    {
        public ProtocolTests()
        {
            // Each test needs the Forms platform and the registered services; Init does the work
            // only on the first call.
            Platform.Init();
        }

        private static byte[] Frame(SLInterfaceEnum slInterface, params byte[] data)
        {
            // The data length is split into a high and a low byte; for 3 bytes of data that is
            // 0x00, 0x03.
            var frame = new List<byte> { 0x5A, (byte)slInterface, 0, (byte)(data.Length >> 8), (byte)data.Length };
            frame.AddRange(data);
            // The checksum folds XOR over header and data, starting from 0.
            frame.Add(frame.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            return frame.ToArray();
        }

        private static SLOperationResult Reply(SLCmdBase cmd, SLInterfaceEnum slInterface, params byte[] data)
        {
            return new SLOperationResult().SetSmartLinkCommand(cmd).Factory(new SmartLinkMessage(Frame(slInterface, data)));
        }

        [Fact]
        public void CommandsOfEachInterfaceSendTheirFrame()
        {
            var smartLink = SmartLink.Instance;

            var card = smartLink.GetCommand(SLCmdRDBIDictionaryEnum.TachoCardSlot1);
            card.SessionToken = 7;
            // The third byte follows the session token set just above, so it is 7 here; the last
            // byte, 0xB5, is the XOR of all eight bytes before it.
            Assert.Equal(new byte[] { 0x5A, 0x00, 7, 0x00, 0x03, 0x22, 0xF9, 0x30, 0xB5 }, card.GetData());

            var getToken = smartLink.GetCommand(SLSessionHandlingEnum.GetToken, Helpers.StringToByteArray("123456"));
            getToken.SessionToken = 0;
            Assert.Equal(Frame(SLInterfaceEnum.SESSION_HANDLING, 0x00, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36), getToken.GetData());

            var version = smartLink.GetCommand(SLConfigurationEnum.FirmwareVersion.ToString(), SLInterfaceEnum.CONFIGURATION,
                                               new DataTypeFirmwareVersion { DataId = 1 });
            version.SessionToken = 0;
            // A firmware-version read carries only its data id, 0x01, as its single data byte.
            Assert.Equal(Frame(SLInterfaceEnum.CONFIGURATION, 0x01), version.GetData());

            // A block of 256 bytes makes 259 data bytes, so the length needs its high byte.
            var block = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            var transfer = smartLink.GetCommand(SLUpgradeEnum.TransferBlocks.ToString(), SLInterfaceEnum.UPGRADE,
                                                new DataTypeBase { DataId = 1, BlockCounter = new byte[] { 0x00, 0x02 }, RawData = block });
            transfer.SessionToken = 0;
            var frame = transfer.GetData();
            // 259 data bytes are the data id, the two counter bytes and the 256-byte block; 5
            // header bytes and 1 checksum make 265.
            Assert.Equal(259 + 6, frame.Length);
            // 259 is 0x0103, so the length bytes are 0x01 and 0x03, followed by data id 1 and
            // counter 00 02.
            Assert.Equal(new byte[] { 0x5A, 0x03, 0x00, 0x01, 0x03, 0x01, 0x00, 0x02 }, frame.Take(8).ToArray());
            Assert.Equal(Frame(SLInterfaceEnum.UPGRADE, frame.Skip(5).Take(259).ToArray()), frame);
        }

        [Fact]
        public void RepliesAreSortedIntoOkNegativeMartianAndError()
        {
            var card = SmartLink.Instance.GetCommand(SLCmdRDBIDictionaryEnum.TachoCardSlot1);

            // The reply repeats the card read's identifier bytes F9 30, so it counts as OK.
            var ok = Reply(card, SLInterfaceEnum.KLINE, 0x62, 0xF9, 0x30, 0x01);
            Assert.True(ok.IsOk);
            Assert.False(ok.IsNegativeResponse);
            Assert.False(ok.IsMartianResponse);

            var negative = Reply(card, SLInterfaceEnum.KLINE, 0x7F, 0x22, 0x22);
            Assert.True(negative.IsNegativeResponse);
            Assert.Equal(SLNegativeResponseEnum.ConditionsNotCorrect, negative.NegativeResponseCode);

            // The reply of the activity read, not of the card read.
            var martian = Reply(card, SLInterfaceEnum.KLINE, 0x62, 0xF9, 0x03, 0x00);
            Assert.False(martian.IsOk);
            // A reply whose identifier belongs to another command is neither OK nor negative but
            // martian.
            Assert.True(martian.IsMartianResponse);

            var error = Reply(card, SLInterfaceEnum.ERROR, 0x22, 0xF3);
            Assert.False(error.IsOk);
            Assert.Equal(SLErrorCodeEnum.INVALID_PIN, error.SmartLinkErrorCode);
            // An ERROR-interface reply is mapped to an error code and its message, here the
            // adapter's wrong-PIN text.
            Assert.Equal("Wrong Pin", error.Message);
        }

        [Fact]
        public void QueueThreadRequeuesOnBusyAndHandsWrongPinToTheCommand()
        {
            var queue = SmartLinkCmdQueue.Instance;
            var thread = new QueueThread();
            var card = SmartLink.Instance.GetCommand(SLCmdRDBIDictionaryEnum.TachoCardSlot1);
            queue.Clear();

            // A busy adapter puts the same command back in the queue, so Pull returns it again.
            thread.Deliver(card, new SLOperationResult().SetSmartLinkCommand(card).SetError(SLErrorCodeEnum.SMARTLINK_BUSY));
            Assert.Same(card, queue.Pull());

            // A martian reply is also sent back to the queue for another try.
            thread.Deliver(card, Reply(card, SLInterfaceEnum.KLINE, 0x62, 0xF9, 0x03, 0x00));
            Assert.Same(card, queue.Pull());

            var state = new StateCallback();
            var getToken = SmartLink.Instance.GetCommand(SLSessionHandlingEnum.GetToken, Helpers.StringToByteArray("000000"));
            getToken.StateCallback = state;
            thread.Deliver(getToken, Reply(getToken, SLInterfaceEnum.ERROR, 0x00, 0xF3));

            Assert.Equal(0, queue.Count);
            // A wrong PIN is not retried: the queue stays empty and the command's state callback
            // gets exactly one connecting result carrying the error.
            Assert.Equal(SLErrorCodeEnum.INVALID_PIN, Assert.Single(state.Connecting).SmartLinkErrorCode);
        }

        [Fact]
        public void QuickStopsAndRunsLeaveOneQueueLoop()
        {
            var queue = SmartLinkCmdQueue.Instance;
            var thread = new QueueThread();
            // No link is open, so the commands pushed below are only taken off the queue and go
            // nowhere.
            Assert.False(BluetoothService.Instance.IsConnected);
            thread.Run();
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(50);
                thread.Stop();
                thread.Run();
            }
            for (int i = 0; i < 40; i++)
            {
                queue.Push(SmartLink.Instance.GetCommand(SLCmdRDBIDictionaryEnum.TachoCardSlot1));
            }

            // One loop takes a command at most every 200 ms; the loops of the earlier Runs ended.
            Thread.Sleep(1500);
            thread.Stop();
            // In 1500 ms one loop taking a command at most every 200 ms removes no more than about
            // 8; the upper bound of 9 fails if a loop from an earlier Run were still pulling too.
            Assert.InRange(40 - queue.Count, 1, 9);
            queue.Clear();
        }

        [Fact]
        public void AReadLeftWaitingWhenTheLinkDropsCanBeAskedAgain()
        {
            var queue = SmartLinkCmdQueue.Instance;
            var callback = new OperationCallback();
            queue.Clear();
            SmartLink.Instance.ReadDriverCard(callback);
            // The disconnect arrives while the first card read is still queued and waiting for its
            // answer.
            SmartLink.Instance.OnSmartLinkDisconnected(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_CONNECTED));
            queue.Clear();

            // After the drop a second read must put a fresh command in the queue rather than being
            // held back by the first.
            SmartLink.Instance.ReadDriverCard(callback);
            var card = queue.Pull();
            card.OnSmartLinkOperationResult(Reply(card, SLInterfaceEnum.KLINE, 0x62, 0xF9, 0x30, 0x01));
            // The reply to that new command reaches the callback exactly once.
            Assert.Same(card, Assert.Single(callback.Results).SmartLinkCommand);
        }

        [Fact]
        public async Task TheLinkCarriesEveryExchangeAndOnlyItsOwnDisconnectEndsIt()
        {
            var devices = BluetoothAdapter.DefaultAdapter.PairedDevices;
            var service = new BluetoothServiceDroid();
            var state = new StateCallback();
            var results = new OperationCallback();
            var own = devices.Single(d => d.Name == "SmartLink 1001");
            service.SetBluetoothDevice(new BluetoothDeviceDroid(own));
            await service.ConnectToSmartLink(state);

            await service.Process(SmartLink.Instance.GetCommand(SLSessionHandlingEnum.GetToken, Helpers.StringToByteArray("123456")), results);
            await service.Process(SmartLink.Instance.GetCommand(SLSessionHandlingEnum.GetToken, Helpers.StringToByteArray("123456")), results);
            Assert.True(results.Results[0].IsOk);
            // The first token request opens a session, so the second, with the same PIN, is
            // refused as another session being active.
            Assert.Equal(SLErrorCodeEnum.OTHER_SESSION_ACTIVE, results.Results[1].SmartLinkErrorCode);

            var other = devices.Single(d => d.Name == "SmartLink 2002");
            service.OnReceive(Application.Context, new Intent(BluetoothDevice.ActionAclDisconnected).PutExtra(BluetoothDevice.ExtraDevice, other));
            Assert.True(service.IsConnected);
            // An ACL disconnect for a different device leaves the link up and reports nothing.
            Assert.Empty(state.Disconnected);

            service.OnReceive(Application.Context, new Intent(BluetoothDevice.ActionAclDisconnected).PutExtra(BluetoothDevice.ExtraDevice, own));
            Assert.False(service.IsConnected);
            // Only the connected device's own disconnect closes the link, and it is reported
            // exactly once.
            Assert.Single(state.Disconnected);
        }

        private class QueueThread : CmdQueueThreadBase
        {
            public void Deliver(SLCmdBase cmd, SLOperationResult result)
            {
                // Setting the current command first makes the base handler treat the result as
                // that command's reply.
                _currCmd = cmd;
                OnSmartLinkOperationResult(result);
            }
        }

        private class StateCallback : ISLStateCallback
        {
            public List<SLOperationResult> Connecting { get; } = new List<SLOperationResult>();

            public void OnSmartLinkSearched(SLOperationResult operationResult, object value = null) { }

            public void OnSmartLinkConnecting(SLOperationResult operationResult) => Connecting.Add(operationResult);

            public List<SLOperationResult> Disconnected { get; } = new List<SLOperationResult>();

            public void OnSmartLinkDisconnected(SLOperationResult operationResult) => Disconnected.Add(operationResult);
        }

        private class OperationCallback : ISLOperationCallback
        {
            public List<SLOperationResult> Results { get; } = new List<SLOperationResult>();

            public void OnSmartLinkOperationResult(SLOperationResult operationResult) => Results.Add(operationResult);
        }
    }
}
