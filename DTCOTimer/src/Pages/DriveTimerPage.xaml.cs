/*
 * Code-behind for a XAML-compiled page deriving from BasePage, adding no logic beyond loading its
 * markup.
 */
using DTCOTimer.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DTCOTimer.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveTimerPage : BasePage
    {
        public DriveTimerPage ()
        {
            // Builds the controls declared in XAML, so any later access to them must come after
            // this call.
            InitializeComponent ();
        }
    }
}
