/*
 * Holds one ILogger resolved through DependencyService in the static constructor, before Instance
 * is first read.
 */
using DTCOTimer.Core.Interfaces;
using Xamarin.Forms;

namespace DTCOTimer.Core.Utils
{
    public static class Logger
    {
        private static readonly ILogger _instance;
        public static ILogger Instance => _instance;

        static Logger()
        {
            _instance = DependencyService.Get<ILogger>();
        }
    }
}
