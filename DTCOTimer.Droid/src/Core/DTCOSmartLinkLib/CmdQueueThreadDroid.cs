/*
 * Run only defers to CmdQueueThreadBase.Run, adding no Android-specific behavior.
 */
using DTCOTimer.Core.DTCOSmartlinkLib;

namespace DTCOTimer.Droid.Core.DTCOSmartLinkLib
{
    public class CmdQueueThreadDroid : CmdQueueThreadBase
    {
        public override void Run()
        {
            base.Run();
        }
    }
}
