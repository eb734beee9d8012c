/*
 * Page states numbered 0 to 5, from Clean to NotFound.
 */
namespace DTCOTimer.Core.Enums
{
    public enum PageStateEnum
    {
        Clean, 
        Loading, 
        Normal, 
        NoData, 
        Error, 
        NotFound
    }
}
