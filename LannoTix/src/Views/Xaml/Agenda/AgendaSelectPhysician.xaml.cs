/*
 * Popup page bound to an AgendaViewModel for choosing a physician and switching office sync.
 * Tapping sync swaps the parameter panel for a warning panel; confirming flips SyncOffice and
 * opens SynchronizationView modally, while cancelling swaps the panels back.
 */
using System;
using LannoTix.Helpers;
using LannoTix.ViewModels.Agenda;
using Mobile.Forms.Core.Views.UserControls;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaSelectPhysician : PopupPage
    {
        private readonly AgendaViewModel _agendaViewModel;
        /// <summary>
        /// Set while ToggleSync awaits the modal push, so repeated clicks cannot flip SyncOffice
        /// twice.
        /// </summary>
        private bool _lock = false;

        public AgendaSelectPhysician(AgendaViewModel agendaViewModel)
        {
            _agendaViewModel = agendaViewModel;
            BindingContext = agendaViewModel;
            InitializeComponent();

            CheckBox.IsToggled = _agendaViewModel.SyncOffice;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _agendaViewModel.ResetItems();
            // Reads SyncOffice again each time the page appears, because ToggleSync flips it
            // before opening SynchronizationView.
            CheckBox.IsToggled = _agendaViewModel.SyncOffice;
        }

        private void OfficeSync_OnTapped(object sender, EventArgs e)
        {
            ParameterPanel.IsVisible = false;
            WarningPanel.IsVisible = true;
            // Puts the switch back to the model value, so it changes only after ToggleSync is
            // confirmed.
            CheckBox.IsToggled = _agendaViewModel.SyncOffice;
        }

        private void CancelOfficeSync_OnClicked(object sender, EventArgs e)
        {
            ParameterPanel.IsVisible = true;
            WarningPanel.IsVisible = false;
        }

        private async void ToggleSync_OnClicked(object sender, EventArgs e)
        {
            if (_lock)
            {
                return;
            }

            _lock = true;

            ParameterPanel.IsVisible = true;
            WarningPanel.IsVisible = false;

            _agendaViewModel.SyncOffice = !_agendaViewModel.SyncOffice;

            await Navigation.PushModalAsync(new SynchronizationView(false));

            _lock = false;
        }

        private async void PhysicianRadio_OnSelectionChanged(string text, bool isselected)
        {
            // Both arguments are ignored; any selection change closes the popup.
            await Navigation.PopModalAsync();
        }
    }
}
