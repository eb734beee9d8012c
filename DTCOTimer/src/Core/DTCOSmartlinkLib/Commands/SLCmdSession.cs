/*
 * Defines the session commands. SLCmdGetToken reads a one-byte token from Data[1] and routes its
 * result to the state callback. The two close commands add nothing to SLCmdBase.
 */
using System;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    /// <summary>
    /// Opens a session with the PIN; its result goes to the connecting state callback.
    /// </summary>
    public class SLCmdGetToken : SLCmdBase
    {
        public DataTypeGetToken Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeGetToken();

            try
            {
                this.Result.Token = operationResult.SmartLinkMessage.Data[1];
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }

        /// <summary>
        /// This replaces the base HandOn, so OperationCallback is never called for this command. If
        /// StateCallback is null, the result goes nowhere.
        /// </summary>
        protected override void HandOn(SLOperationResult operationResult)
        {
            StateCallback?.OnSmartLinkConnecting(operationResult);
        }
    }

    /// <summary>
    /// The two close commands do no parsing, so their result reaches OperationCallback unchanged.
    /// Their Name is "CloseSession" and "ForceCloseSession".
    /// </summary>
    public class SLCmdCloseSession : SLCmdBase
    {
    }

    public class SLCmdForceCloseSession : SLCmdBase
    {
    }
}
