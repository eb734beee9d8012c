/*
 * Negative response codes, each with an EnumDescription display text and none with a LocalizedKey.
 * The values are sparse, not consecutive: 0x10 to 0x13, then 0x21, 0x22, 0x24, 0x31, 0x33, 0x35,
 * 0x36, 0x72, 0x78, 0x7F and 0xFA. A byte outside this set still casts to the enum, but it matches
 * no named member.
 */
using DTCOTimer.Core.Attributes;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLNegativeResponseEnum
    {
        [EnumDescription(Text = "NO ERROR")]
        NO_ERROR = 0x00,
        [EnumDescription(Text = "Internal problem")]
        GeneralReject = 0x10,
        [EnumDescription(Text = "Service not supported")]
        ServiceNotSupported = 0x11,
        [EnumDescription(Text = "Subfunction not supported")]
        SubFunctionNotSupported = 0x12,
        [EnumDescription(Text = "Incorrect message length or Invalid format")]
        IncorrectMessageLengthOrInvalidFormat = 0x13,
        [EnumDescription(Text = "Busy repeat request")]
        BusyRepeatRequest = 0x21,
        [EnumDescription(Text = "Conditions not correct")]
        ConditionsNotCorrect = 0x22,
        [EnumDescription(Text = "Request sequence error")]
        RequestSequenceError = 0x24,
        [EnumDescription(Text = "Request out of range")]
        RequestOutOfRange = 0x31,
        [EnumDescription(Text = "Security access denied")]
        SecurityAccessDenied = 0x33,
        [EnumDescription(Text = "Invalid key")]
        InvalidKey = 0x35,
        [EnumDescription(Text = "Exceeded number of attempts")]
        ExceededNumberOfAttempts = 0x36,
        [EnumDescription(Text = "General programming failure")]
        GeneralProgrammingFailure = 0x72,
        [EnumDescription(Text = "Request correctly received response pending")]
        RequestCorrectlyReceivedResponsePending = 0x78,
        [EnumDescription(Text = "Service not supported in active session")]
        ServiceNotSupportedInActiveSession = 0x7F,
        /// <summary>
        /// 0xFA matches SLErrorCodeEnum.INVALID_TOKEN_ID, so the enum a byte is cast to decides
        /// which meaning applies.
        /// </summary>
        [EnumDescription(Text = "TLV Objects are not consistent")]
        TLVObjectsAreNotConsistent = 0xFA,
    }
}
