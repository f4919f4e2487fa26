/*
 * Wraps phone-book synchronization controls in a Xamarin.Forms grid, passing each picker, toggle
 * and button action to its view model and, when an operation returns false, prompting the user to
 * open the device settings to grant contacts access. The view model is whatever BindingContext
 * holds right after InitializeComponent. The hosting page must set ParentPage before any prompt
 * can be shown.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Parameters;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneBookParametersView : Grid, IWrappedView
    {
        private readonly PhoneBookParametersViewModel _phoneBookParametersViewModel;

        public PhoneBookParametersView()
        {
            InitializeComponent();
            // Read once, so a BindingContext assigned later never reaches the handlers; a null
            // context leaves this field null, which the picker and toggle handlers check.
            _phoneBookParametersViewModel = (PhoneBookParametersViewModel) BindingContext;
        }

        public string Title => "Synchronisation des contacts";

        private ContentPageBase _parentPage;

        /// <summary>
        /// Returns completed tasks because the view has no work to do when shown or hidden.
        /// </summary>
        public Task OnAppearing()
        {
            return Task.FromResult(0);
        }

        public Task OnDisappearing()
        {
            return Task.FromResult(0);
        }

        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                // Assigning the same page again raises no PropertyChanged notification.
                if (object.Equals(_parentPage, value)) return;
                _parentPage = value;
                OnPropertyChanged("ParentPage");
            }
        }

        private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_phoneBookParametersViewModel == null) return;
            // The result is false when synchronization could not be applied, which leads to the
            // permission prompt.
            var result = await _phoneBookParametersViewModel.SetPhoneBookSynchronization();
            if (!result) await ShowMessage();
        }

        private async void AddContactsButton_OnClicked(object sender, EventArgs e)
        {
            // The tap animation is awaited first, so it finishes before the contact operation
            // starts.
            await AnimationHelper.TapButtonAnimation(sender);
            var result = await _phoneBookParametersViewModel.AddAllContacts();
            if (!result) await ShowMessage();
        }

        private async void DeleteContactsButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            var result = await _phoneBookParametersViewModel.DeleteAllContacts();
            if (!result) await ShowMessage();
        }

        private async void IncludePatientWithoutPhone_OnToggled(object sender, ToggledEventArgs e)
        {
            if (_phoneBookParametersViewModel == null) return;
            // Any toggle, on or off, triggers a contact reset.
            var result = await _phoneBookParametersViewModel.ResetContacts();
            if (!result) await ShowMessage();
        }

        private async Task ShowMessage()
        {
            // DisplayAlert returns true only when the accept button (the first of the two labels)
            // is chosen.
            var red = await ParentPage.DisplayAlert("Autorisation requise",
                "CybeLor a besoin d'avoir accès à vos contacts pour synchroniser les contacts.", "Ouvrir les paramètres", "Fermer");
            if (red) await MobileUnity.Resolve<IDeviceApi>().OpenSettings();
        }
    }
}
