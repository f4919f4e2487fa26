/*
 * A full-screen video player page receives a URL and a title, takes its view model from the
 * binding context after the XAML loads, and initializes the player with that URL each time it
 * appears. It closes the player each time it disappears. Button and tap handlers forward to the
 * view model, and the slider seeks only once a drag ends. Keeping the screen awake is switched on
 * while the page is shown, except on WPF.
 */
using LannoTix.ViewModels.Tutorials;
using Mobile.Forms.Core.Views.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace LannoTix.Views.Xaml.Videos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerView : ContentPage
    {
        private readonly PlayerViewModel _playerViewModel;
        /// <summary>
        /// Kept so Initialize can run again on every appearance, not only at construction.
        /// </summary>
        private string _url;

        public PlayerView(string url, string title)
        {
            Title = title;
            _url = url;

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Read after InitializeComponent so that a binding context declared in the XAML is
            // already set. A context of any other type makes this cast throw.
            _playerViewModel = (PlayerViewModel)BindingContext;
        }

        protected override void OnAppearing()
        {
            // [2021-09-01 refractoring] : à l'affichage
            base.OnAppearing();

            // [2021-09-01 refractoring] : initialise le lecteur de videos
            _playerViewModel.Initialize(_url);

            if (Device.RuntimePlatform != "WPF")
            {
                // [2021-09-01 refractoring] : autorise l'écran à rester allumer
                DeviceDisplay.KeepScreenOn = true;
            }
        }

        protected override void OnDisappearing()
        {
            // [2021-09-01 refractoring] : à la disparition
            base.OnDisappearing();

            if (Device.RuntimePlatform != "WPF")
            {
                // [2021-09-01 refractoring] : n'autorise plus l'écran à rester allumer
                DeviceDisplay.KeepScreenOn = false;
            }

            // Paired with Initialize in OnAppearing, so a page shown again starts from a freshly
            // initialized player.
            _playerViewModel.Close();
        }

        private async void CloseButton_OnClicked(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            await sender.TapButtonAnimation();
            // Popping the page triggers OnDisappearing, which restores the screen setting and
            // closes the player.
            await Navigation.PopAsync();
        }

        private async void ToggleControlsPanel_OnTapped(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            if (ControlPanel.Opacity == 0)
            {
                // Only an opacity of exactly 0 counts as hidden, so a panel caught mid-fade is
                // faded out.
                await ControlPanel.SafeFadeTo(1);
            }
            else
            {
                await ControlPanel.SafeFadeTo(0);
            }
        }

        private void Play_OnClicked(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            _playerViewModel?.Play();
        }


        private void Stop_OnClicked(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            _playerViewModel?.Stop();
        }

        private void StepForward_OnClicked(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            _playerViewModel?.StepForward();
        }

        private void StepBackward_OnClicked(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du button
            _playerViewModel?.StepBackward();
        }

        private void Slider_OnDragCompleted(object sender, EventArgs e)
        {
            // [2021-09-01 refractoring] : action du slider
            var value = Slider.Value;
            // Seeking only after the drag completes avoids a seek for every intermediate value;
            // without a media player, the slider value is ignored.
            if (_playerViewModel?.MediaPlayer != null)
            {
                _playerViewModel.SetTime(value);
            }
        }
    }
}
