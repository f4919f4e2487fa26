/*
 * Runs the patient synchronisation screen as a wrapped view whose view model comes from the XAML
 * binding context. Each button tap plays a tap animation, then calls the matching view model
 * action. Progress changes raised by the view model drive an animated progress bar, and
 * OnAppearing starts the view model's initialization.
 */
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Sync;
using LannoTix.Views.PagesBase;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPatientView : Grid, IWrappedView
    {
        private readonly SyncPatientViewModel _syncPatientViewModel;

        private ContentPageBase _parentPage;

        public SyncPatientView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which sets the binding context from the XAML;
            // the cast throws if that context is of another type.
            _syncPatientViewModel = (SyncPatientViewModel)BindingContext;
            _syncPatientViewModel.PropertyChanged += SyncPatientViewModelOnPropertyChanged;
        }

        public string Title => $"Synchronisation des patients";

        public async Task OnAppearing()
        {
            await _syncPatientViewModel.Initialize();
        }

        public Task OnDisappearing()
        {
            // There is nothing to clean up, so this returns an already completed task.
            return Task.FromResult(0);
        }

        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                // Skips the change notification when the same page is assigned again.
                if (Equals(_parentPage, value)) return;
                _parentPage = value;
                OnPropertyChanged();
            }
        }

        private async void SyncPatientViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The match is by name string, so renaming the view model property silently stops the
            // animation.
            if (e.PropertyName == "Progress")
            {
                // Animates from the bar's current value to the new progress over 500 ms instead of
                // jumping there.
                await ProgressBar.ProgressTo(_syncPatientViewModel.Progress, 500, Easing.Linear);
            }
        }

        private async void VerifyPatients_OnClick(object sender, EventArgs e)
        {
            // Awaiting the animation first means verification starts only after the tap feedback
            // finishes.
            await AnimationHelper.TapButtonAnimation(sender);
            await _syncPatientViewModel.VerifyPatient();
        }

        private async void SendPatients_OnClick(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await _syncPatientViewModel.Send();
        }

        private async void ToggleNew_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            _syncPatientViewModel.ToggleNew();
        }

        private async void ToggleUpdated_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            _syncPatientViewModel.ToggleUpdated();
        }

        private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker's SelectedItem binding sets the filter, which reapplies it.

        }
    }
}
