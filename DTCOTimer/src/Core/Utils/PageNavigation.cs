/*
 * String constants used as page names for navigation; NavigationService turns each into a page
 * class by reflection and, with Page replaced by ViewModel, into its view model class, so renaming
 * either class means changing the constant too.
 */
namespace DTCOTimer.Core.Utils
{
    /// <summary>
    /// Page names for navigation; each names a class in DTCOTimer.Pages.
    /// </summary>
    public class PageNavigation
    {
        public const string LicenceAgreementPage = "LicenceAgreementPage";
        public const string DevicesListPage = "DevicesListPage";
        public const string DeviceConnectionPage = "DeviceConnectionPage";
        public const string DriveTimerPage = "DriveTimerPage";
        public const string PreferencesPage = "PreferencesPage";
        public const string LanguagesPage = "LanguagesPage";
        public const string FirmwareUpgradePage = "FirmwareUpgradePage";
    }
}
