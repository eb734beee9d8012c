/*
 * Platform service contract covering a SQLite connection, culture get and set, network queries
 * with a change event, sound, music, vibration, screen-active control and licence HTML.
 */
using DTCOTimer.Core.Enums;
using SQLite;
using System;
using System.Globalization;

namespace DTCOTimer.Core.Interfaces
{
    public interface IAppTool
    {
        SQLiteConnection DbConnection();
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
        bool IsNetworkAvailable();
        NetworkStatusEnum NetworkAvailability();
        event EventHandler NetworkStatusChanged;
        void PlayBackgroundMusic(string filename);
        void PlaySound(string filename);
        void Vibrate();
        void ScreenActive(bool isActive);
        string GetLicenceHtml();
    }
}
