/*
 * Runs a login page that first tries an automatic sign-in and reveals the form only when that
 * fails. The automatic path and the login button both end with a version check. That check either
 * replaces the main page with a new-version screen or navigates home, passing along the push data
 * given to the constructor. The other buttons open account creation and an external
 * confidentiality page.
 */
using System.Collections.Generic;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Extensions;
using LannoTix.Models.Api.Push;
using LannoTix.Repositories;
using LannoTix.Services;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Account;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.CreateAccount;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    public partial class LoginView
    {
        /// <summary>
        /// These controls are handed, in this order, to the entrance animation that runs when
        /// automatic sign-in fails.
        /// </summary>
        private readonly List<View> _viewsToAnimate;
        private readonly LoginViewModel _loginViewModel;

        /// <summary>
        /// Set on the first OnAppearing, so coming back to this page does not repeat the
        /// auto-connect and navigation.
        /// </summary>
        private bool _hasAppeared;
        private PushNotificationDataModel _pushData;

        public LoginView(PushNotificationDataModel pushData = null)
        {
            if (Device.RuntimePlatform == Device.WPF)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

            _pushData = pushData;

            InitializeComponent();
            // The cast relies on InitializeComponent having set BindingContext to a
            // LoginViewModel.
            _loginViewModel = (LoginViewModel)BindingContext;
            LogoImage.Source = LocalImageSource.FromFile(LogoResource);
            _viewsToAnimate = new List<View>
            {
                LogoImage,
                IntroLabel, LoginEntry, PasswordEntry,
                LoginButton, CreateAccountButton, ConfidentialityButton
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_hasAppeared)
            {
                return;
            }

            _hasAppeared = true;

            // Launch automatic connection with saved UserAccess + call AppStart, and call ToHomePate at the end
            var autoConnectOk = await _loginViewModel.AutoConnect();
            

            if (autoConnectOk)
            {
                // If authentication was automatic, the user was doing nothing.
                // We then can "safely" auto-connect and see if there are any new module to activate.
                if (await _loginViewModel.CheckVersion())
                {
                    Application.Current.MainPage = new NavigationPageBase(new NewVersionView(_pushData));
                }
                else
                {
                    // The automatic path forwards the view model's IsNewVersion flag, while the
                    // manual login passes false.
                    await NavigationService.ToHomePage(_pushData, false, _loginViewModel.IsNewVersion);
                }
            }
            else
            {
                // The form controls are animated in only when automatic sign-in fails.
                await AnimationHelper.DominoIn(_viewsToAnimate, 250);
            }
        }

        private async void LoginButton_OnClicked(object sender, System.EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // A failed Connect leaves the user on the form.
            if (!await _loginViewModel.Connect())
            {
                return;
            }

            // The refresh is evaluated first and so always runs; a resync follows only when the
            // refresh returns true and SyncOffice is on.
            if (await MobileUnity.Resolve<OfficeRepository>().Refresh(true) && Models.Local.UserSettings.Current.SyncOffice)
            {
                await new SynchronizationViewModel().ReSync();
            }

            if (await _loginViewModel.CheckVersion())
            {
                Application.Current.MainPage = new NavigationPageBase(new NewVersionView(_pushData));
            }
            else
            {
                await NavigationService.ToHomePage(_pushData, false, false);
            }
        }

        private async void CreateAccountButton_OnClicked(object sender, System.EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            MobileUnity.Resolve<ITracker>().Send("App", "Create Account dispatcher", "Create account dispatcher", 0L);
            // On iOS, account creation replaces the main navigation page; other platforms push it
            // modally over the login page.
            if (Device.RuntimePlatform == "iOS")
            {
				NavigationService.SetMainNavigationPage(new AccountCreationDispatcher());
            }
            else
            {
				await Navigation.PushModalAsync(new AccountCreationDispatcher());
			}
        }

        private void ConfidentialityButton_OnClicked(object sender, System.EventArgs e)
        {
            MobileUnity.Resolve<IDeviceApi>().OpenUrl("https://booking-portal.example/u/0/Accueil/Confidentialite", false);
        }

        /// <summary>
        /// Static initializers run before the first instance constructor, so the constructor can
        /// read this; when AppConfig.IsSmsApp is set, the other logo file is used.
        /// </summary>
        private static readonly string LogoResource = AppConfig.IsSmsApp ? "BelteRix-SMS.png" : "BelteRix.png";
    }
}
