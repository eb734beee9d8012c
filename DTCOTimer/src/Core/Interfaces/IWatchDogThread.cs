/*
 * Watchdog worker contract exposing only Run and Stop, neither returning anything.
 */
namespace DTCOTimer.Core.Interfaces
{
    public interface IWatchDogThread
    {
        void Run();
        void Stop();
    }
}
