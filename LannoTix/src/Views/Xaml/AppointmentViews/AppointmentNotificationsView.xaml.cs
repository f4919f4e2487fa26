/*
 * Page that sets its icon to "Archive" on iOS only, before loading its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews {
	public partial class AppointmentNotificationsView : ContentPage {
		public AppointmentNotificationsView() {
			if (Device.RuntimePlatform == Device.iOS) {
				Icon = "Archive";
			}
			InitializeComponent();
		}
	}
}
