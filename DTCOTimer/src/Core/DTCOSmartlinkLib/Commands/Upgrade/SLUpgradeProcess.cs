/*
 * Runs a firmware upgrade over the SmartLink UPGRADE interface as a callback-driven chain.
 * FirmwareVersionInfo queries a web service, and DownloadFirmwareFile fetches the image, splits it
 * into 256-byte blocks and records the block count. DownloadFirmwareFile must run before Start:
 * Start checks the image header, copies header fields into the start-update data and sends the
 * start command. Each successful reply then makes OnSmartLinkOperationResult send the next block,
 * and a reset follows once the last block is sent. Any failed reply ends the run and sends a
 * reset. The chunks, the current index and the start data are shared state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Models;
using DTCOTimer.Localization;

using Newtonsoft.Json;

using Refit;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade
{
    public class SLUpgradeProcess : ISLOperationCallback
    {
        /// <summary>
        /// Whole downloaded image. The header is included and is sent in the blocks too.
        /// </summary>
        private byte[] _fwImage;
        private List<byte[]> _chunks;
        /// <summary>
        /// Index of the next block to send. It is reset to 0 after each download.
        /// </summary>
        private int _chunkIndex;
        /// <summary>
        /// Start-update data that is reused across runs. ImageValid fills its timestamp, version
        /// and CRC, and DownloadFirmwareFile fills its block count.
        /// </summary>
        private DataTypeStartUpdateMode _startUpdateDataType;

        /// <summary>
        /// True from a successful Start until the reset reply arrives, or until any failure.
        /// </summary>
        public bool IsInProcess { get; set; }

        public SLUpgradeProcess()
        {
            _startUpdateDataType = new DataTypeStartUpdateMode();
        }

        public void Start()
        {
            // Only one run may be active. A second Start throws before anything is sent.
            if(this.IsInProcess)
            {
                throw new OperationCanceledException(AppLocalization.SmartLinkIsInProcess);
            }

            if (!ImageValid())
            {
                throw new BadImageFormatException("Unable to start upgrade. Firmware image is not valid.");
            }

            // The flag is set before sending, so replies that arrive during Execute already see an
            // active run.
            this.IsInProcess = true;

            try
            {
                _startUpdateDataType.DataId = (byte)SLUpgradeEnum.StartUpdateMode;

                SLCmdBase command = SmartLink.Instance.GetCommand(SLUpgradeEnum.StartUpdateMode.ToString(), SLInterfaceEnum.UPGRADE, _startUpdateDataType);
                // Registering this object as callback is what drives the rest of the chain.
                command.OperationCallback = this;

                SmartLink.Instance.Execute(command);
            }
            catch(Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured. Description: {0}", ex));

                // The flag is cleared before rethrowing so that Start can be retried. The original
                // error becomes the inner exception.
                this.IsInProcess = false;

                throw new Exception("", ex);
            }

        }

        /// <summary>
        /// Sends block _chunkIndex. It is called once after the start reply and again after each
        /// successful block reply.
        /// </summary>
        public void TransferBlocks()
        {

            DataTypeBase dataType = new DataTypeBase();

            try
            {

                dataType.DataId = (byte)SLUpgradeEnum.TransferBlocks;
                // The index is formatted as at least four hex digits for the block counter, so
                // index 300 becomes "012c".
                dataType.BlockCounter = Utils.Helpers.HexToByteArray(_chunkIndex.ToString("x4"));
                dataType.RawData = _chunks[_chunkIndex];

                SLCmdBase command = SmartLink.Instance.GetCommand(SLUpgradeEnum.TransferBlocks.ToString(), SLInterfaceEnum.UPGRADE, dataType);
                command.OperationCallback = this;

                SmartLink.Instance.Execute(command);
            }
            catch(Exception ex)
            {
                Utils
                  .Logger
                  .Instance
                  .Error(string.Format("Error occured. Description: {0}", ex));

                // The error is only logged and the flag cleared. No reply comes back, so the chain
                // stops here.
                this.IsInProcess = false;
            }
            
        }

        /// <summary>
        /// Ends an upgrade with a zero two-byte counter and a one-byte zero payload. Its reply,
        /// good or bad, clears IsInProcess in the callback.
        /// </summary>
        public void ResetSmartLink()
        {
            try
            {
                DataTypeResetSmartLink dataType = new DataTypeResetSmartLink();
                dataType.DataId = (byte)SLUpgradeEnum.ResetSmartLink;
                dataType.BlockCounter = new byte[2];
                dataType.RawData = new byte[1];

                SLCmdBase command = SmartLink.Instance.GetCommand(SLUpgradeEnum.ResetSmartLink.ToString(), SLInterfaceEnum.UPGRADE, dataType);
                command.OperationCallback = this;

                SmartLink.Instance.Execute(command);
            }
            catch(Exception ex)
            {
                Utils
                  .Logger
                  .Instance
                  .Error(string.Format("Error occured. Description: {0}", ex));
            }
        }

        public async Task<FirmwareResponseModel> FirmwareVersionInfo(string serialNumber, string firmwareVersion)
        {
            FirmwareResponseModel model = null;

            // Missing values are sent as "1" rather than left out.
            serialNumber = serialNumber ?? "1";
            firmwareVersion = firmwareVersion ?? "1";

            try
            {
                // The host comes from the FW_UPGRADE_HOST environment variable when it is set,
                // otherwise from a fixed default.
                IFWRestService client = RestService.For<IFWRestService>(Environment.GetEnvironmentVariable("FW_UPGRADE_HOST") ?? "https://www.firmware-service.example");

                // The request parameter is a template whose placeholders are filled in by plain
                // text replacement.
                string json = Utils.Variables.FW_REQUEST_VERSION_PARAM.Replace("[serialNumber]", serialNumber).Replace("[firmwareVersion]", firmwareVersion);

                string result = await client.GetFirmwareInfo(json);

                model = JsonConvert.DeserializeObject<FirmwareResponseModel>(result);
            }
            catch(Exception ex)
            {
                Utils
                  .Logger
                  .Instance
                  .Error(string.Format("Error occured. Description: {0}", ex));

                // Failures are logged and rethrown with the original error as the inner exception,
                // so this method never returns a model after an error.
                throw new Exception("", ex);
            }

            return model;
        }

        /// <summary>
        /// Downloads the image from link, then prepares it for Start. The client is disposed at the
        /// end of the try block.
        /// </summary>
        public async Task DownloadFirmwareFile(string link)
        {
            try
            {
                using HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(link)
                };

                IFWRestService rest = RestService.For<IFWRestService>(client);

                var response = await rest.DownloadFirmwareFile();

                byte[] data = await response.ReadAsByteArrayAsync();

                _fwImage = data;

                // The chunks and the block count must be ready before Start sends the start
                // command, because that command carries the count.
                MakeChunks();

                _startUpdateDataType.NumberOfBlocks = _chunks.Count;
                _chunkIndex = 0;

            }
            catch(Exception ex)
            {
                Utils
                  .Logger
                  .Instance
                  .Error(string.Format("Error occured. Description: {0}", ex));

                throw new Exception("", ex);
            }
        }

        /// <summary>
        /// State machine for replies. Success on start, block or reset moves the run forward.
        /// Anything else stops the run.
        /// </summary>
        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            if(operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                if(operationResult.SmartLinkCommand is SLCmdStartUpdateMode)
                {
                    TransferBlocks();
                }
                else if(operationResult.SmartLinkCommand is SLCmdTransferBlocks)
                {
                    _chunkIndex++;

                    // For example 600 bytes give 3 chunks. After the third block reply the index
                    // reaches 3 and the reset is sent instead of another block.
                    if(_chunkIndex == _chunks.Count)
                    {
                        ResetSmartLink();

                        return;
                    }

                    TransferBlocks();
                }
                else if(operationResult.SmartLinkCommand is SLCmdResetSmartLink)
                {
                    this.IsInProcess = false;
                }
            }
            else
            {
                this.IsInProcess = false;
                // A failed reset is not answered with another reset.
                if(!(operationResult.SmartLinkCommand is SLCmdResetSmartLink))
                {
                    ResetSmartLink();
                }
            }
        }

        #region -- private helpers --

        /// <summary>
        /// Checks the 24-byte header, reading each field in the platform's byte order. Bytes 0 to 3
        /// must equal the fixed marker. Bytes 4 to 7 must equal the image length minus 24, so a
        /// 1048-byte image needs 1024. Bytes 12 to 23 are copied into the start data as timestamp,
        /// version and CRC. An image shorter than the header makes Array.Copy throw, and that
        /// returns false.
        /// </summary>
        private bool ImageValid()
        {
            if (_fwImage == null) return false;

            int position = 0;

            uint value = 0xAA55AA55;

            byte[] bytesToCopy = new byte[4];

            try
            {
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                position += 4;

                if (BitConverter.ToUInt32(bytesToCopy, 0) != value)
                {
                    return false;
                }

                bytesToCopy = new byte[4];
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                position += 4;

                if (BitConverter.ToUInt32(bytesToCopy, 0) != (_fwImage.Length - 24))
                {
                    return false;
                }

                bytesToCopy = new byte[4];
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                position += 4;

                bytesToCopy = new byte[4];
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                position += 4;
                _startUpdateDataType.Timestamp = bytesToCopy;

                bytesToCopy = new byte[4];
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                position += 4;
                _startUpdateDataType.UpgradeFileVersion = bytesToCopy;

                bytesToCopy = new byte[4];
                Array.Copy(_fwImage, position, bytesToCopy, 0, 4);
                _startUpdateDataType.CRCOfFile = bytesToCopy;
            }
            catch (Exception ex)
            {
                Utils
                  .Logger
                  .Instance
                  .Error(string.Format("Error occured. Description: {0}", ex));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the image into 256-byte blocks, and the last block holds the remainder. A
        /// 600-byte image gives blocks of 256, 256 and 88, and an empty image gives none.
        /// </summary>
        private void MakeChunks()
        {
            _chunks = new List<byte[]>();

            for (int sourceSize = _fwImage.Length; sourceSize > 0; sourceSize -= 256)
            {
                int chunkSize = 256;
                if (chunkSize > sourceSize)
                {
                    chunkSize = sourceSize;
                }
                
                var chunk = new byte[chunkSize];
                // Each block's offset comes from the number of chunks already made.
                Array.Copy(_fwImage, _chunks.Count * 256, chunk, 0, chunkSize);
                
                _chunks.Add(chunk);
            }
        }
        #endregion
    }
}
