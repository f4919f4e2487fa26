/*
 * Hosts the agenda settings controls for a wrapping page, which calls OnAppearing and
 * OnDisappearing. On appearing, the stored SyncOffice setting is copied into the toggle; on
 * disappearing, the view model is asked to verify. The _lock flag is set during that assignment
 * and during the modal push, and the tap handler returns early while it is set.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Parameters;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaParametersView : ScrollView, IWrappedView
    {
        private bool _lock;
        #region Properties

        private ContentPageBase _parentPage;

        #endregion
        
        public AgendaParametersView()
        {
            this.InitializeComponent();
        }

        public Task OnDisappearing()
        {
            ((AgendaParametersViewModel)BindingContext).Verify();
            return Task.FromResult(0);
        }

        public ContentPageBase ParentPage
        {
            get => this._parentPage;
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (Equals(_parentPage, value))
                    return;
                this._parentPage = value;
                this.OnPropertyChanged(nameof (ParentPage));
            }
        }

        public string Title => "Paramètres de l'agenda";

        public Task OnAppearing()
        {
            _lock = true;
            CheckBox.IsToggled = Models.Local.UserSettings.Current.SyncOffice;
            _lock = false;
            return Task.FromResult(0);
        }

        private async void OfficeSync_OnTapped(object sender, EventArgs eventArgs)
        {
            if (_lock)
            {
                return;
            }

            // The flag stays set until the modal push completes, so repeated taps during it are
            // ignored.
            _lock = true;
            await Navigation.PushModalAsync(new SyncWarningView());
            _lock = false;
        }

    }
}
