/*
 * Callback for search, connecting and disconnect events, each given an SLOperationResult; only
 * search also passes an optional value.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    public interface ISLStateCallback
    {
        void OnSmartLinkSearched(SLOperationResult operationResult, object value = null);

        void OnSmartLinkConnecting(SLOperationResult operationResult);

        void OnSmartLinkDisconnected(SLOperationResult operationResult);
    }
}
