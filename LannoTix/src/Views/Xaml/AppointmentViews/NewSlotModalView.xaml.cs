/*
 * Popup page bound to a shared new-appointment view model: the add button closes the popup and
 * then tells the view model to update the new slot, while cancel only closes it.
 */
using LannoTix.Views.UserControls;
using LannoTix.ViewModels;
using Mobile.Forms.Core.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSlotModalView : PopupPage
    {
        private readonly NewAppointmentViewModel _newAppointmentViewModel;
        public NewSlotModalView(NewAppointmentViewModel vm)
        {
            _newAppointmentViewModel = vm;
            // Set before InitializeComponent so bindings created from the XAML already have the
            // view model as their source.
            BindingContext = vm;
            InitializeComponent();
        }
        private async void AddNewSlotButton_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
            // Runs only after the modal pop has completed.
            _newAppointmentViewModel.UpdateNewSlot();
        }
        private async void CancelNewSlotButton_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
