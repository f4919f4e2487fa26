/*
 * Shows a split settings page whose menu items each swap in a matching parameters panel through
 * SetView, passing the tapped item along. Every appearance records that the application has been
 * configured and saves it. The agenda panel is loaded only on the first appearance. On non-Android
 * platforms, the notifications item first checks notification permission.
 */
using System;
using Mobile.Core.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models.Local;
using LannoTix.Services;
using LannoTix.ViewModels.Parameters;
using LannoTix.Views.WPF.SyncViews;
using LannoTix.Views.Xaml;
using LannoTix.Views.Xaml.Parameters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class WpfParametersView : SplitView
  {
    /// <summary>
    /// Set before the await so a repeat appearance during loading skips reloading the agenda panel.
    /// </summary>
    private bool _isInitialized;

    public WpfParametersView()
    {
      InitializeComponent();
    }

    protected override async void OnAppearing()
    {
      // Runs on every appearance, before the first-load check.
      UserSettings.Current.HasConfiguredApplication = true;
      UserSettings.Current.Save();
      if (!_isInitialized)
      {
        _isInitialized = true;
        await SetView<AgendaParametersView>(AgendaMenuItem);
      }
      base.OnAppearing();
    }

    private async void AgendaItem_OnTapped(object sender, EventArgs e)
    {
      await SetView<AgendaParametersView>(sender as View);
    }
    
    private async void SynchronizationItem_OnTapped(object sender, EventArgs e)
    {
      await SetView<SyncParametersView>(sender as View);
    }

    private async void SmsItem_OnTapped(object sender, EventArgs e)
    {
      await SetView<SmsParametersView>(sender as View);
    }

    private async void NotificationsItem_OnTapped(object sender, EventArgs e)
    {
      // Android opens the notifications panel without checking permission.
      if (Device.RuntimePlatform == Device.Android)
      {
        await SetView<NotificationsParametersView>(sender as View);
        return;
      }

      if (await MobileUnity.Resolve<IDeviceSmsService>().HasNotificationPermission())
      {
        await SetView<NotificationsParametersView>(sender as View);
      }
      else
      {
        // Without permission, an activation panel is built here with false and shown in its place.
        await SetView<ActivatePushNotificationsView>(new ActivatePushNotificationsView(false), sender as View);
      }
    }

    private async void ResyncButton_OnClicked(object sender, EventArgs e)
    {
      await Navigation.PushModalAsync(new SynchronizationView(false));
    }


    private async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
      // Closes this page by popping it from the navigation stack.
      await this.Navigation.PopAsync();
    }
  }
}
