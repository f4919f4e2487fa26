/*
 * Xamarin.Forms page for creating or editing a patient, where a patient id of 0 means a new
 * patient. The view model comes from the XAML-set binding context and is initialized with the id
 * each time the page appears. A toolbar validate button asks the view model to validate; on
 * success it opens the patient's tabbed view and removes the edit page and, when editing, the page
 * directly beneath it.
 */
using System.Linq;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.Xaml.PatientViews;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientEditView : ContentPage
    {
        private readonly PatientEditViewModel _patientEditViewModel;
        private readonly int _patientId;

        public PatientEditView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets the BindingContext that this cast
            // expects to be a PatientEditViewModel.
            _patientEditViewModel = (PatientEditViewModel) BindingContext;
            AddToolbar();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the view model and toolbar are set up before
        /// the id is stored.
        /// </summary>
        public PatientEditView(int patientId) : this()
        {
            _patientId = patientId;
            MobileUnity.Resolve<ITracker>().Send("App", patientId == 0 ? "New patient" : "Edit patient", null, 0);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _patientEditViewModel.Initialize(_patientId);
        }

        private void AddToolbar()
        {
            var validateItem = new ToolbarItem()
            {
                Text = "Valider",
            };
            // Platforms other than these three get a text-only item.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    validateItem.Icon = "ic_fa_check";
                    break;
                case Device.Android:
                    validateItem.Icon = "ic_action_accept.png";
                    break;
                case Device.UWP:
                    validateItem.Icon = "Assets/Icons/ic_fa_check.png";
                    break;
            }

            validateItem.Clicked += ValidateItemOnClicked;
            ToolbarItems.Add(validateItem);
        }

        private async void ValidateItemOnClicked(object sender, System.EventArgs eventArgs)
        {
            MobileUnity.Resolve<ITracker>().Send("App", _patientId == 0 ? "Send new patient" : "Send edit patient", null, 0);
            // Captured before the awaits so both branches below use the same decision.
            var isNewPatient = _patientId == 0;
            var valid = await _patientEditViewModel.Validate();
            if (!valid)
            {
                return;
            }

            // When editing, the detail view underneath is removed first so the newly pushed one
            // replaces it instead of stacking a duplicate.
            if (!isNewPatient)
            {
                // Pages below this one, in stack order; the last is the one directly beneath.
                // Stack [List, Detail, Edit] gives Detail; if this page is the root, the result is
                // null.
                var detailView = Navigation.NavigationStack.TakeWhile(p => p != this).LastOrDefault();
                if (detailView != null)
                {
                    Navigation.RemovePage(detailView);
                }
            }

            // Read only after Validate returned true.
            PatientSummary patient = _patientEditViewModel.PatientSummaryFromApi;
            await Navigation.PushAsync(new PatientTabbedView(patient.Id, patient.LastName, patient.FirstName, NotificationRedirection.Patient));

            //Retirer la page d'edition si elle existe
            var pageEdition = Navigation.NavigationStack.LastOrDefault(x => x is PatientEditView);
            if (pageEdition != null)
            {
                Navigation.RemovePage(pageEdition);
            }
        }

        private async void CrateAccountSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            // Only switching on scrolls the form down; switching off leaves the scroll position
            // unchanged.
            if (e.Value)
            {
                await FormScroll.ScrollToAsync(0, FormScroll.ScrollY + 200, true);
            }
        }
        
        private async void FilterSlotsSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                await FormScroll.ScrollToAsync(0, FormScroll.ScrollY + 40, true);
            }
        }
    }
}
