/*
 * Android subclass of WatchDogThreadBase; its Run override only calls the base Run and adds
 * nothing.
 */
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;

namespace DTCOTimer.Droid.Core.DTCOSmartLinkLib
{
    public class WatchDogThreadDroid : WatchDogThreadBase
    {
        public override void Run()
        {
            base.Run();
        }
    }
}
