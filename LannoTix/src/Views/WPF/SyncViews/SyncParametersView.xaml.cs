/*
 * Grid-based sync settings view that a host page wraps and drives through its appearing and
 * disappearing calls. Its view model comes from the binding context set up by the markup, and both
 * appearing and a retry event re-run that model's initialization.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Sync;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF.SyncViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncParametersView : Grid, IWrappedView
    {
        private SyncParametersViewModel _syncParametersViewModel;
        
        private ContentPageBase ayy;
        
        public SyncParametersView()
        {
            InitializeComponent();
            // The cast needs the binding context to be a SyncParametersViewModel by the time the
            // markup has loaded; any other type throws here.
            _syncParametersViewModel = (SyncParametersViewModel) BindingContext;
        }

        public string Title => "Synchronisation";
        
        public ContentPageBase ParentPage
        {
            get { return ayy; }

            set
            {
                // Skips the change notification when the same page is assigned again.
                if (Equals(ayy, value))
                {
                    return;
                }
                ayy = value;
                OnPropertyChanged(nameof(ParentPage));
            }
        }

        public async Task OnAppearing()
        {
            await _syncParametersViewModel.Initialize();
        }

        public Task OnDisappearing()
        {
            // Nothing to tear down, so it returns an already completed task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Retry re-runs the same initialization as appearing.
        /// </summary>
        private async void SyncVerificationView_OnRetryEvent(object sender, EventArgs e)
        {
            await _syncParametersViewModel.Initialize();
        }
    }
}
