/*
 * Home page that routes the user to the app's other screens. The constructor hides the navigation
 * bar and loads the background and logo images. Every time the page appears it asks the upload
 * service to restart uploading data files. Each tap handler plays a tap animation and then pushes
 * a new page onto the navigation stack, except logout, which ends the session and replaces the
 * whole main page with a login screen.
 */
using LannoTix.Extensions;
using LannoTix.Interfaces.Sync;
using LannoTix.ViewModels;
using LannoTix.Views.Xaml;
using LannoTix.Views.Xaml.Agenda;
using LannoTix.Views.Xaml.PatientsView;
using LannoTix.Views.Xaml.Videos;
using LannoTix.Views.Layout;
using LannoTix.Views.WPF.SyncViews;
using Mobile.Core.Helpers;
using Mobile.Forms.Core.Views.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WpfHomeView : ContentPage
    {
        private static readonly string BackgroundResource = "landing.jpg";
        private static readonly string LogoResource = "logo.png";

        public WpfHomeView()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // The image elements are created by InitializeComponent from the XAML, so their
            // sources can only be set after this call.
            InitializeComponent();

            BackgroundImage.Source = LocalImageSource.FromFile(BackgroundResource);
            LogoImage.Source = LocalImageSource.FromFile(LogoResource);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs each time the page is shown, including when the user returns from a pushed
            // page, so uploads restart every time.
            MobileUnity.Resolve<IUploadDataFilesService>().RestartUpload();
        }

        private async void NavigateToPatientSync(object sender, EventArgs e)
        {
            // The animation is awaited first so it finishes before the next page covers this one.
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new SyncView());
        }

        private async void NavigateToVideos_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new VideoListView());
        }

        private async void NavigateToAgenda_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new AgendaViewV2());
        }

        private async void NavigateToParameters_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new WpfParametersView());
        }

        private async void Logout_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await HomeViewModel.Logout();
            // Setting MainPage instead of pushing drops the current navigation stack, so Back
            // cannot return to this page after logout.
            Application.Current.MainPage = new LoginView(null);
        }

        private async void NavigateToPatients_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new PatientsTabbedView());
        }
    }
}
