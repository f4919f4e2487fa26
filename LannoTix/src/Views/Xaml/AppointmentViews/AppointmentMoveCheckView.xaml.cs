/*
 * Shows one appointment's move check. On binding an AppointmentMoveCheckDTO, the source panel is
 * colored by the appointment status and the target panel gets a color and icon from the check
 * result. Tapping toggles whether this appointment is left out of the move.
 */
using Mobile.Forms.Core.Views;
using LannoTix.Helpers;
using LannoTix.Models.Dto;
using LannoTix.Models.Enums;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppointmentMoveCheckView : Grid {
		public AppointmentMoveCheckView() {
			InitializeComponent();
		}

		protected override void OnBindingContextChanged() {
			// Any other binding context leaves both panels unchanged.
			if (BindingContext is AppointmentMoveCheckDTO vm) {
				FromPanel.BackgroundColor = Dictionaries.AppointmentStatusBackgroundColor(vm.Status, SlotColor.Blue, false);
				switch (vm.Reason) {
					case CheckError.HasAppointmentToBeConfirmed:
						ToPanel.BackgroundColor = Color.FromHex("#64B5F6");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_question_circle;
						break;
					case CheckError.HasPrivate:
						ToPanel.BackgroundColor = Color.FromHex("#66BB6A");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_question_circle;
						break;
					case CheckError.HasPrivateToBeConfirmed:
						ToPanel.BackgroundColor = Color.FromHex("#81C784");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_question_circle;
						break;
					// Ok is the only reason that shows a check icon; every other reason shows a
					// question circle.
					case CheckError.Ok:
						ToPanel.BackgroundColor = Color.FromHex("#66BB6A");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_check;
						break;
					case CheckError.Holiday:
						ToPanel.BackgroundColor = Color.FromHex("#BDBDBD");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_question_circle;
						break;
					case CheckError.HasAppointment:
					// HasAppointment and any reason not listed above share the same blue style.
					default:
						ToPanel.BackgroundColor = Color.FromHex("#42A5F5");
						ToIcon.Icon = Mobile.Core.Views.AwesomeV5.AwesomeCharV5.Fa_question_circle;
						break;
				}
			}
			base.OnBindingContextChanged();
		}

		private async void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e) {
			// This local copy shadows the BindingContext property and reads the base value.
			var BindingContext = base.BindingContext;
			if (!(BindingContext is AppointmentMoveCheckDTO vm)) {
				return;
			}
			// The animation finishes before DontMove flips, and the switch is then set to match
			// the new flag.
			await CheckBox.Animate();
			vm.DontMove = !vm.DontMove;
			CheckBox.IsToggled = vm.DontMove;
		}
	}
}
