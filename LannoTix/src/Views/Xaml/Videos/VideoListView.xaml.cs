/*
 * Lists video articles from the view model, reloads them each time the page appears, and opens a
 * player for a tapped video only when online.
 */
using System;
using Mobile.Forms.Core.Views;
using LannoTix.Models.Api;
using LannoTix.ViewModels.Tutorials;
using LannoTix.Views.UserControls;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Videos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoListView : ContentPage
    {
        private readonly VideoListViewModel _videoListViewModel;

        public VideoListView()
        {
            this.InitializeComponent();

            // Read after InitializeComponent so any context set in markup is present; the cast
            // throws if it is another type.
            _videoListViewModel = (VideoListViewModel) BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, including on return from the player.
            await _videoListViewModel.Initialize(false);
        }

        private async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items of other types are ignored.
            if (e.Item is DocumentationArticleApi videoApi)
            {
                // Offline, the user gets an alert and stays on the list.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await this.DisplayAlert("Hors ligne", "Merci de bien vouloir vous connecter à internet pour visualiser la vidéo.", "Ok");

                    return;
                }
                
                await this.Navigation.PushAsync(new PlayerView(videoApi.Url, videoApi.Title));
            }
        }
    }
}
