/*
 * Status bar control that creates its own StatusBarViewModel as binding context and makes a tap on
 * the imgConnectionState image run the view model's DisconnectFromSL command.
 */
using DTCOTimer.Core.Converters;
using DTCOTimer.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DTCOTimer.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusBarView : ContentView
    {
        private readonly StatusBarViewModel _viewModel;
        public StatusBarView()
        {
            // This must run first, because the XAML-named field imgConnectionState is only
            // assigned here and is used further down.
            InitializeComponent();
            _viewModel = new StatusBarViewModel();
            BindingContext = _viewModel;

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                _viewModel.DisconnectFromSL.Execute(null);
            };
            imgConnectionState.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
