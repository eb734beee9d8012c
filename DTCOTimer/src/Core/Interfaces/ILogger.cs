using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DTCOTimer.Core.Interfaces
{
    /// <summary>
    /// Platform log; the caller details of Error are filled in by the compiler.
    /// </summary>
    public interface ILogger
    {
        void Error(string text, [CallerMemberName] string funcName = "",
                   [CallerFilePath] string filePath = "",
                   [CallerLineNumber] int lineNumber = 0);

        void Info(string text);

        Task ErrorAsync(string text, [CallerMemberName] string funcName = "",
                        [CallerFilePath] string filePath = "",
                        [CallerLineNumber] int lineNumber = 0);

        Task InfoAsync(string text);
    }
}
