/*
 * Two commands that parse a card-slot reply the same way. Each reads data byte 3 as the card type.
 */
using System;
using System.Collections.Concurrent;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdTachoCardSlot1 : SLCmdBase
    {
        public DataTypeTachoCardSlot Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            // Result exists even if parsing fails. CardType then keeps its default value.
            this.Result = new DataTypeTachoCardSlot();

            try
            {
                // An enum cast does not validate, so a byte with no named member still becomes an
                // unnamed enum value. A reply shorter than four bytes throws, and the exception is
                // logged.
                this.Result.CardType = (SLTachoCardTypeEnum)operationResult.SmartLinkMessage.Data[3];
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }
    }

    public class SLCmdTachoCardSlot2 : SLCmdBase
    {
        public DataTypeTachoCardSlot Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            // Same as slot 1. Failure leaves CardType at its default.
            this.Result = new DataTypeTachoCardSlot();

            try
            {
                this.Result.CardType = (SLTachoCardTypeEnum)operationResult.SmartLinkMessage.Data[3];
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }
    }
}
