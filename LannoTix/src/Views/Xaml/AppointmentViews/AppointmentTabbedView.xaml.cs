/*
 * Appointment detail tabs. One AppointmentViewModel, built from the appointment and patient ids,
 * is the binding context and is shared with the details tab and the refresh toolbar item. A
 * tracking event is sent once per page construction, and each appearance initializes the view
 * model.
 */
using System.Runtime.CompilerServices;
using LannoTix.ViewModels;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews {
	public partial class AppointmentTabbedView : TabbedPage {
		private readonly AppointmentViewModel _appointmentViewModel;
		private          bool                 _onlyFromCache;
		public AppointmentTabbedView(int appointmentId, int patientId, bool onlyFromCache = false) {
			_onlyFromCache = onlyFromCache;
			_appointmentViewModel = new AppointmentViewModel(appointmentId, patientId);
			BindingContext = _appointmentViewModel;
			InitializeComponent();
			// AppointmentDetailsView comes from the XAML, so this must run after
			// InitializeComponent.
			AppointmentDetailsView.SetViewModel(_appointmentViewModel);
			ToolbarItems.Add(new ToolbarRefresh(_appointmentViewModel));
			Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.ITracker>().Send("App", "Appointment details");
		}
		protected override async void OnAppearing() {
			base.OnAppearing();
			await _appointmentViewModel.Initialize(_onlyFromCache);
			// Only the first appearance may be limited to the cache; later appearances pass false.
			_onlyFromCache = false;
		}
	}
}
