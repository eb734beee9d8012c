/*
 * Code-behind that only builds the licence page from its XAML; everything else comes from
 * BasePage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DTCOTimer.Core;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.ViewModels;
using DTCOTimer.Localization;
using DTCOTimer.Core.Extensions;

namespace DTCOTimer.Pages
{
    public partial class LicenceAgreementPage : BasePage
    {
        public LicenceAgreementPage()
        {
            InitializeComponent();
        }
    }
}
