/*
 * Base page that applies the theme background and offers a ListView selection handler that opens
 * an appointment, plus a toolbar item that closes the top modal.
 */
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using LannoTix.Models;
using LannoTix.Views.UserControls;
using LannoTix.Views.Xaml.AppointmentViews;
using Xamarin.Forms;

namespace LannoTix.Views.PagesBase
{
	public class ContentPageBase : ContentPage
	{
	    protected ContentPageBase()
	    {
	        BackgroundColor = Theme.BackgroundColor;
	    }

	    protected async Task NavigateToAppointment(object sender, SelectedItemChangedEventArgs e)
	    {
	        if (e.SelectedItem == null)
	        {
	            return;
	        }

	        var app = e.SelectedItem as Appointment;

	        // A missing PatientId is passed as 0. Clearing the selection afterward lets the same
	        // row be picked again and re-raises this handler with null, which the check above
	        // ignores.
	        await Navigation.PushAsync(new AppointmentTabbedView(app.Id, app.PatientId ?? 0, false));

	        (sender as ListView).SelectedItem = null;
	    }

        public void AddPopModalToolbarItem()
	    {
	        var popModalButton = new AwesomeToolbarItem(AwesomeCharV5.Times);

	        popModalButton.Clicked += ToolbarOnClicked;
	        ToolbarItems.Add(popModalButton);
        }

	    private async void ToolbarOnClicked(object sender, System.EventArgs e)
	    {
	        // A click does nothing when no modal is open.
	        if (Navigation.ModalStack.Any())
	        {
	            await Navigation.PopModalAsync();
	        }
	    }
	}
}
