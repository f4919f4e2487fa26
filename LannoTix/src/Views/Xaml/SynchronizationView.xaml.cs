/*
 * Shows a modal popup that runs a resync through its view model when it appears, then closes
 * itself. While the sync runs, the screen is kept awake on every platform except WPF, and back
 * presses are refused. A refused back press pulses the warning message instead of leaving. The
 * keep-awake setting is reset when the page disappears.
 */
using System;
using Mobile.Forms.Core.Views.UserControls;
using LannoTix.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationView : PopupPage
    {
        private readonly SynchronizationViewModel _synchronizationViewModel;
        /// <summary>
        /// Stays false until ReSync completes, and while false OnBackButtonPressed refuses
        /// navigation.
        /// </summary>
        private bool _isSyncFinished;

        public SynchronizationView(SynchronizationViewModel synchronizationViewModel)
        {
            _synchronizationViewModel = synchronizationViewModel;
            BindingContext = synchronizationViewModel;
            
            InitializeComponent();
            HideCloseButton();
        }

        /// <summary>
        /// Creates its own view model, and the office-changed message shows only when isForceResync
        /// is true.
        /// </summary>
        public SynchronizationView(bool isForceResync = false) : this(new SynchronizationViewModel())
        {
            OfficeChangedMessage.IsVisible = isForceResync;
        }

        protected override bool OnBackButtonPressed()
        {
            // Avoid navigating back when sync is not finished
            if (_isSyncFinished)
                return base.OnBackButtonPressed();
            
            // Animate the warning message
            var animation = new Animation((x =>
            {
                // Scale rises then falls: x=0.25 gives 1.125, x=0.5 peaks at 1.25, and x=1 returns
                // to 1.0.
                if (x < 0.5)
                {
                    WarningMessage.ScaleX = 1 + (0.5 * x);
                    WarningMessage.ScaleY = 1 + (0.5 * x);
                }
                else
                {
                    WarningMessage.ScaleX = 1 + (0.5 * (1 - x));
                    WarningMessage.ScaleY = 1 + (0.5 * (1 - x));
                }
            }));
            
            // 16 = Rate (ms per frame), 1000 = Length (ms)
            animation.Commit(this, "warning", 16, 1000, Easing.Linear);
            
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            if (Device.RuntimePlatform != Device.WPF)
                DeviceDisplay.KeepScreenOn = true;

            await _synchronizationViewModel.ReSync();
            
            // Set before popping, so back presses are allowed once the sync is over.
            _isSyncFinished = true;

            try
            {
                await Navigation.PopModalAsync();
            }
            catch (ArgumentOutOfRangeException)
            {
                //Has an another modal...
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
           
            // Reverses the keep-awake setting from OnAppearing, with the same WPF exclusion.
            if (Device.RuntimePlatform != Device.WPF)
                DeviceDisplay.KeepScreenOn = false;
        }
    }
}
