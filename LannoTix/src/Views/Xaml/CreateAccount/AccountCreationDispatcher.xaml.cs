/*
 * Lets the user choose how to create an account. When the page appears, its two messages and three
 * buttons are animated in with a domino effect. The physician and patient buttons first wait for a
 * tap animation, then send a tracking event. The physician button then opens the account creation
 * steps as a modal page, and the patient button opens an external registration page in the
 * browser. The back button sets the login view as the main page.
 */
using System;
using System.Collections.Generic;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Services;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.CreateAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountCreationDispatcher : ContentPage
    {
        /// <summary>
        /// Filled in the constructor after InitializeComponent, because the named XAML elements are
        /// not assigned before that call.
        /// </summary>
        private readonly List<View> _viewsToAnimate;

        public AccountCreationDispatcher()
        {
            InitializeComponent();

            _viewsToAnimate = new List<View>
            {
                Message,
                Message2,
                CreatePhysicianAccountButton,
                CreatePatientAccountButton,
                BackButton
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await AnimationHelper.DominoIn(_viewsToAnimate);
        }

        private async void CreatePhysicianAccountButton_OnClicked(object sender, EventArgs e)
        {
            // Waiting for the tap animation means the tracking event and the modal page come only
            // after the button feedback has played.
            await AnimationHelper.TapButtonAnimation(sender);

            // track action
            MobileUnity.Resolve<ITracker>().Send("App",
                "Create physician Account",
                "Create physician account start");

            // Create physician account
            await Navigation.PushModalAsync(new Views.CreateAccount.CreateAccountSteps());
        }

        private async void CreatePatientAccountButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // track action
            MobileUnity.Resolve<ITracker>().Send("App",
                "Redirect patient account creation",
                "Redirect patient account creation");

            // open browser to create patient account
            MobileUnity.Resolve<IDeviceApi>().OpenUrl("https://appointments.example/u/0/Utilisateur/Senregistrer", true);
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            NavigationService.SetMainPage(new LoginView());
        }
    }
}
