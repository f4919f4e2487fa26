/*
 * Shows a patient's notes page: the XAML creates the NotesViewModel as the binding context, and
 * the page calls its Initialize with the patient id each time it appears. Edit and new-note
 * actions push a CreateOrUpdateNoteView, while delete asks for confirmation before calling the
 * view model. Each tab button restyles the tab row and asks the view model to filter notes.
 */
using System;
using LannoTix.ViewModels.Notes;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Notes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesListView : ContentPage
    {
        /// <summary>
        /// Stays 0 when the parameterless constructor is used, and that 0 is then passed to
        /// Initialize and to the new-note page.
        /// </summary>
        private readonly int _patientId;
        private readonly NotesViewModel _vm;
        /// <summary>
        /// Both styles are read from application resources once, when the page is constructed.
        /// </summary>
        private readonly Style ActiveTabButtonStyle = (Style)Application.Current.Resources["TabbedButtonActive"];
        private readonly Style InactiveTabButtonStyle = (Style)Application.Current.Resources["TabbedButtonInactive"];

        public NotesListView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since the XAML sets BindingContext there; the cast
            // throws if it holds another type.
            _vm = (NotesViewModel)BindingContext;
        }

        public NotesListView(int patientId) : this()
        {
            // The chained this() has already run, so _vm is set here.
            this._patientId = patientId;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs again on every appearance, including after popping back from the edit page.
            await _vm.Initialize(_patientId);
        }

        private async void NoteItemView_OnEditClicked(object sender, NoteItemViewModel e)
        {
            await Navigation.PushAsync(new CreateOrUpdateNoteView(e.Id, e.IsAppointment));
        }
        
        private async void NoteItemView_OnDeleteClicked(object sender, NoteItemViewModel e)
        {
            bool response;
            // Appointment notes get a message saying the appointment itself is kept.
            if (e.IsAppointment)
            {
                response = await DisplayAlert("Supprimer la note du rendez-vous ?",
                    "Le rendez-vous ne sera pas supprimé", "Oui", "Annuler");
            }
            else
            {
                response = await DisplayAlert("Supprimer la note ?", "", "Oui", "Annuler");
            }

            // Cancel returns false and leaves the note untouched.
            if (!response)
                return;

            await _vm.Delete(e);
        }

        private async void NewNote_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new CreateOrUpdateNoteView(_patientId));
        }

        private void SelectTab(VisualElement activeButton)
        {
            activeButton.Style = ActiveTabButtonStyle;
            // Every other child of TabButtons is reset to the inactive style, so exactly one tab
            // looks active.
            foreach (View button in TabButtons.Children)
            {
                if (button != activeButton)
                    button.Style = InactiveTabButtonStyle;
            }
        }

        private async void FilterHomeNotes_OnClicked(object sender, EventArgs e)
        {
            SelectTab(sender as VisualElement);
            await _vm.FilterNotes(NoteFilter.Today);
        }

        private async void ShowAllNotes_OnClicked(object sender, EventArgs e)
        {
            SelectTab(sender as VisualElement);
            await _vm.FilterNotes(NoteFilter.Mine);
        }

        private async void ShowPatientsNotes_OnClicked(object sender, EventArgs e)
        {
            SelectTab(sender as VisualElement);
            await _vm.FilterNotes(NoteFilter.Patients);
        }

        private void NoteItemView_OnToggleClicked(object sender, NoteItemViewModel e)
        {
            // The toggle is only forwarded to the list through RaiseUpdateEvent; the view model is
            // not called.
            NotesList.RaiseUpdateEvent();
        }
    }
}
