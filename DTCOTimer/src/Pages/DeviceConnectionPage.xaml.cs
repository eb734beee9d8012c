/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML.
 */
using Xamarin.Forms.Xaml;

namespace DTCOTimer.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceConnectionPage
    {
        public DeviceConnectionPage()
        {
            // Builds the XAML-defined controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
