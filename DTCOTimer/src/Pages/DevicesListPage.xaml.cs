/*
 * Page code-behind whose list taps pass the selected Bluetooth device to the view model's command,
 * then clear the selection.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DTCOTimer.Controls;
using DTCOTimer.Core;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.ViewModels;

namespace DTCOTimer.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesListPage : BasePage {
        public DevicesListPage() {
            this.InitializeComponent();
        }

		void DeviceItemTapped(Object sender, ItemTappedEventArgs e) {
			var list = sender as ListView;
			if (list != null) {
				var device = list.SelectedItem as IBluetoothDevice;
				// The selection is read before it is cleared, because clearing it first would
				// leave device null.
				list.SelectedItem = null;

				if (this.BaseViewModel != null) {
					var vm = this.BaseViewModel as DevicesListViewModel;
					// Nothing runs unless the view model is a DevicesListViewModel; device is null
					// if the selected item isn't an IBluetoothDevice.
					vm?.SelectSmartlinkCommand.Execute(device);
				}
			}
		}
    }
}
