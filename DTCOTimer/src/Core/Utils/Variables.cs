/*
 * Shared string and number constants: key names, firmware and API request templates, HTTP header
 * values, log markers, message names, sound, image and colour resource names, and timer durations.
 * Being const, each value is copied into calling code at compile time, so changing one requires
 * rebuilding every assembly that uses it.
 */
namespace DTCOTimer.Core.Utils
{
    public class Variables
    {
        /// <summary>
        /// These values differ from their constant names, e.g. SESSION_TOKEN holds
        /// sl_session_token, so a text search for the stored string must use the value.
        /// </summary>
        public const string USER_DATA = "user_data_session";
        public const string API_TOKEN = "api_access_token";
        public const string SESSION_TOKEN = "sl_session_token";
        public const string SMARTLINK_NAME = "sl_selected_name";

        // FW
        public const string FW_UPGRADE_HOST = "https://www.fleet-portal.example";
        public const string FW_UPGRADE_ADDRESS = "/fleetservices/Mobility/account?CR300A_Request=[versionParam]";
        /// <summary>
        /// JSON object text with [serialNumber] and [firmwareVersion] tokens; like [versionParam]
        /// in FW_UPGRADE_ADDRESS, the bracketed tokens are literal text that nothing in this class
        /// replaces.
        /// </summary>
        public const string FW_REQUEST_VERSION_PARAM = "{\"MAC_Code\":\"[serialNumber]\",\"Key\":\"[firmwareVersion]\",\"Flag\":\"1\"}";


        // API 
        public const string API_HOST = "http://192.168.1.23:4848/";
        /// <summary>
        /// API_URL repeats the text of API_HOST with an api/ suffix instead of being built from it,
        /// so a host change has to be made in both.
        /// </summary>
        public const string API_URL = "http://192.168.1.23:4848/api/";
        public const string APPLICATION_JSON = "application/json";
        public const string ENCODING_UTF8 = "utf-8";
        /// <summary>
        /// Header name paired with the value below; HEADER_KEY_BEARER holds only the scheme word,
        /// with no trailing space or token.
        /// </summary>
        public const string HEADER_KEY_X_REQUESTED = "X-Requested-With";
        public const string HEADERE_VAL_XML_REQUEST = "XMLHttpRequest";
        public const string HEADER_KEY_BEARER = "Bearer";


        // Logger
        public const string LOGGER_TAG = "DEVELOPMENT";
        /// <summary>
        /// ERROR_MARKER_END is a separate closing form of ERROR_MARKER, not a repeat of it.
        /// </summary>
        public const string INFO_MARKER = "[++++++++]";
        public const string ERROR_MARKER = "[########]";
        public const string ERROR_MARKER_END = "[######## END ########]";

        // Database
        /// <summary>
        /// SQLite Database file name
        /// </summary>
        public const string DATABASE_FILE_NAME = "DTCOTimerDriverHelper_DB.db3";

        // DIALOG AND MESSAGING 
        public const string NavigationPushMessage = "NavigationPushMessage";
        /// <summary>
        /// Each navigation and dialog value equals its constant name, so the identifier and the
        /// string can be searched for interchangeably.
        /// </summary>
        public const string NavigationPopMessage = "NavigationPopMessage";

        public const string DialogAlertMessage = "DialogAlertMessage";
        public const string DialogSheetMessage = "DialogSheetMessage";
        public const string DialogQuestionMessage = "DialogQuestionMessage";
        public const string DialogEntryMessage = "DialogEntryMessage";
        public const string DialogShowLoadingMessage = "DialogShowLoadingMessage";
        public const string DialogHideLoadingMessage = "DialogHideLoadingMessage";
        public const string DialogToastMessage = "DialogToastMessage";

        // Sounds
        public const string SOUNDS_FOLDER = "Sounds";
        public const string BEEP_01 = "beep_01.mp3";
        public const string BEEP_02 = "beep_02.mp3";

        // Circle colors
        public const string CircleColorYellow = "CircleColorYellow";
        /// <summary>
        /// Keys come in outer and inside pairs for each colour, each value equal to its own name.
        /// </summary>
        public const string CircleInsideColorYellow = "CircleInsideColorYellow";
        public const string CircleColorGreen = "CircleColorGreen";
        public const string CircleInsideColorGreen = "CircleInsideColorGreen";
        public const string CircleColorRed = "CircleColorRed";
        public const string CircleInsideColorRed = "CircleInsideColorRed";

        // SL Messaging
        public const string SL_SMARTLINK_FOUND = "SL_SmartLinkFound";
        /// <summary>
        /// Unlike the dialog names, these values do not all match their constants, e.g.
        /// SL_CARD_INSERTED holds SL_DriverCardInserted and SL_DRIVER_ACTIVITY holds
        /// SL_DriverWorkingState.
        /// </summary>
        public const string SL_CONNECTION_STATE = "SL_SmartLinkConnectionState";
        public const string SL_CARD_INSERTED = "SL_DriverCardInserted";
        public const string SL_DRIVER_ACTIVITY = "SL_DriverWorkingState";
        public const string SL_DRIVER_NAME = "SL_DriverName";
        public const string SL_DTCO_DATETIME = "SL_DTCO_DateTime";

        // OMR Message
        public const string OMR_STATE_CHANGED = "OMR_StateChanged";

        // OMR
        public const int OMR_STOP1_SECONDS = 27;
        /// <summary>
        /// With OMR_STOP1_SECONDS at 27, the three phases add up to 27 + 61 + 32 = 120 seconds.
        /// </summary>
        public const int OMR_DRIVE_SECONDS = 61;
        public const int OMR_STOP2_SECONDS = 32;

        // Images
        public const string ICON_SL_CONNECTING = "slConnectingState.png";
        public const string ICON_SL_CONNECTED = "slConnectedState.png";
        public const string ICON_SL_DISCONNECTED = "slDisconnectedState.png";

        public const string ICON_CARD_ON = "CardON.png";
        public const string ICON_CARD_OFF = "CardOFF.png";

        public const string ICON_GEAR = "Gear.png";

        public const string ICON_ACTIVITY_UNKNOWN = "StatusUnknown.png";
        public const string ICON_ACTIVITY_AVAILABILITY = "StatusAvailability.png";
        public const string ICON_ACTIVITY_REST = "StatusRest.png";
        public const string ICON_ACTIVITY_DRIVING = "StatusDriving.png";
        public const string ICON_ACTIVITY_WORK = "StatusWork.png";

        // LICENCE HTML FILE
        public const string LICENCE_HTML_FILE = "LicenceText.html";

        // TESTFAIRY
        public const string TESTFAIRY_SDK_TOKEN = "YOUR_TESTFAIRY_SDK_TOKEN";
        public const string TESTFAIRY_UPLOAD_API_KEY = "YOUR_TESTFAIRY_UPLOAD_API_KEY";

    }
}
