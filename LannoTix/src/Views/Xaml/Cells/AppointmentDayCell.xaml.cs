/*
 * Shows a cell view loaded from compiled XAML, plus a variant that adds vertical spacing and hides
 * the arrow label.
 */
using Mobile.Core.Views;
using Mobile.Forms.Core.Views;
using LannoTix.Views.UserControls;
using LannoTix.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppointmentDayCell : ContentView
	{
		public AppointmentDayCell()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Chaining to this() runs InitializeComponent first, so GridCell and ArrowLabel exist
		/// before they are changed.
		/// </summary>
		public AppointmentDayCell(bool isInList):this()
		{
			GridCell.Margin = new Thickness(0, 5);
			ArrowLabel.IsVisible = false;
		}
	}
}
