/*
 * Navigation modes numbered 0 to 3: Normal, Modal, RootPage, Custom.
 */
namespace DTCOTimer.Core.Enums
{
    public enum NavigationModeEnum
    {
        Normal,
        Modal,
        RootPage,
        Custom
    }
}
