/*
 * Callback that receives one SLOperationResult through its single method.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    public interface ISLOperationCallback
    {
        void OnSmartLinkOperationResult(SLOperationResult result);
    }
}
