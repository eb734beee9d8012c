/*
 * Device error codes, each tagged with an EnumDescription giving display text. Only INVALID_PIN
 * and SMARTLINK_BUSY also carry a LocalizedKey. Apart from NO_ERROR at 0x00, the codes fill the
 * unbroken range 0xF3 to 0xFF.
 */
using DTCOTimer.Core.Attributes;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLErrorCodeEnum
    {

        [EnumDescription(Text = "No error")]
        NO_ERROR = 0x00,

        [EnumDescription(Text = "Wrong Pin", LocalizedKey = "WrongPin")]
        INVALID_PIN = 0xF3,

        [EnumDescription(Text = "SmartLink in update mode")]
        SMARTLINK_IN_UPDATE_MODE = 0xF4,

        [EnumDescription(Text = "NAK")]
        NAK = 0xF5,

        [EnumDescription(Text = "Wrong ID")]
        WRONG_ID = 0xF6,

        [EnumDescription(Text = "Resend block")]
        RESEND_BLOCK = 0xF7,

        [EnumDescription(Text = "Other session active")]
        OTHER_SESSION_ACTIVE = 0xF8,

        [EnumDescription(Text = "Token error")]
        TOKEN_ERROR = 0xF9,

        /// <summary>
        /// 0xFA also appears as SLNegativeResponseEnum.TLVObjectsAreNotConsistent, so the raw
        /// byte's meaning depends on which enum it is cast to.
        /// </summary>
        [EnumDescription(Text = "INVALID TOKEN ID (SESSION ID)")]
        INVALID_TOKEN_ID = 0xFA,
        [EnumDescription(Text = "TRANSMISSION ERROR (Irc)")]
        TRANSMISSION_ERROR = 0xFB,
        [EnumDescription(Text = "BUFFER OVERFLOW")]
        BUFFER_OVERFLOW = 0xFC,
        [EnumDescription(Text = "NO DATA")]
        NO_DATA = 0xFD,
        [EnumDescription(Text = "SmartLink busy", LocalizedKey = "SmartLinkBusy")]
        SMARTLINK_BUSY = 0xFE,
        /// <summary>
        /// 0xFF is the largest byte value, so every code here fits in a single byte.
        /// </summary>
        [EnumDescription(Text = "COMMAND TIMEOUT")]
        COMMAND_TIMEOUT = 0xFF,
    }
}
