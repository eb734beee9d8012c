/*
 * Worker contract: Run, Stop, and an awaitable Execute taking a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DTCOTimer.Core.Interfaces
{
    public interface ICmdQueueThread
    {
        void Run();
        void Stop();
        Task Execute(CancellationToken cancellationToken);
    }
}
