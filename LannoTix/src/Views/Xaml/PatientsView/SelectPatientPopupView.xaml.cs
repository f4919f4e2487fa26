/*
 * A popup page that lists patients and hands the one the user picks to a caller-supplied callback.
 * Its view model comes from the XAML-set binding context and is initialized each time the page
 * appears. Changing the search text re-runs the view model's filter. Picking a patient closes the
 * modal first and then invokes the callback on the main thread.
 */
using System;
using Mobile.Forms.Core.Extensions;
using Mobile.Forms.Core.Views.UserControls;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.PatientsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPatientPopupView : PopupPage
    {
        private readonly PatientsViewModel _patientsViewModel;
        private readonly Func<Patient, System.Threading.Tasks.Task> _callBack;

        public SelectPatientPopupView(Func<Patient, System.Threading.Tasks.Task> callBack)
        {
            _callBack = callBack;
            InitializeComponent();
            // The cast needs InitializeComponent to have run first, because the XAML supplies the
            // binding context.
            _patientsViewModel = (PatientsViewModel) BindingContext;

            //Platform specific
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = "profile-white";
                TopiOS.IsVisible = true;
                SearchBar.BackgroundColor = Theme.ThemeColor;
            }

            PatientList.ItemSelected += PatientSelectedCallBack;
        }

        protected override async void OnAppearing()
        {
            if (this.IsModal())
            {
                BackButton.IsVisible = true;
            }
            // This is awaited before base.OnAppearing and runs on every appearance, not only the
            // first.
            await _patientsViewModel.Initialize();
            base.OnAppearing();
        }

        private async void PatientSelectedCallBack(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection, such as a cleared selection, closes nothing and skips the
            // callback.
            if (e.SelectedItem == null)
            {
                return;
            }

            // If the item is not a Patient, null is passed to the callback.
            var patient = e.SelectedItem as Patient;

            // The modal is closed before the callback is queued, so the callback runs after this
            // page is gone.
            await Navigation.PopModalAsync();

            Device.BeginInvokeOnMainThread(async () => { await _callBack.Invoke(patient); });
        }

        private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            await _patientsViewModel.Filter();
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // The page closes without invoking the callback.
            await Navigation.PopModalAsync();
        }
    }
}
