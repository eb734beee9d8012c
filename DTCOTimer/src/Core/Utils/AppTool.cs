using DTCOTimer.Core.Interfaces;
using Xamarin.Forms;

namespace DTCOTimer.Core.Utils
{
    public static class AppTool
    {
        private static readonly IAppTool _instance;
        public static IAppTool Instance => _instance;

        /// <summary>
        /// Runs once, on first use. IAppTool must be registered before then, or Instance stays null.
        /// </summary>
        static AppTool()
        {
            _instance = DependencyService.Get<IAppTool>();
        }
    }
}
