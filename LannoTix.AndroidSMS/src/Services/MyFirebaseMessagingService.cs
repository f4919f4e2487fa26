/*
 * Handles Firebase Cloud Messaging callbacks. A new registration token is stored and sent through
 * PushTokenService, after services and global settings are set up if that has not happened yet. An
 * incoming message goes to the message box of the top-most view model on the current navigation
 * stack. A sound is then played, chosen from the channel named in the message data.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Firebase.Messaging;
using LannoTix.AndroidSMS.Activities;
using LannoTix.AndroidSMS.Models;
using LannoTix.Helpers;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Local;
using LannoTix.ViewModels;
using Xamarin.Forms;

namespace LannoTix.AndroidSMS.Services
{
  [Service(Name = "lannotix.AndroidSMS.Services.MyFirebaseMessagingService", Exported = true)]
  [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
  public class MyFirebaseMessagingService : FirebaseMessagingService
  {
    public override async void OnNewToken(string p0)
    {
      base.OnNewToken(p0);

      // Settings are set up here when nothing has initialized them yet in this process.
      if (GlobalSettings.Current == null)
      {
        MainActivity.RegisterServices();
        GlobalSettings.Initialize(true);
      }

      await PushTokenService.SaveAndSendToken(p0);
    }

    public override void OnMessageReceived(RemoteMessage remoteMessage)
    {
      base.OnMessageReceived(remoteMessage);

      var pushData = new PushNotificationDataModel(remoteMessage.Data);
      var page = Xamarin.Forms.Application.Current?.MainPage;
      // Messages that arrive while no Forms application or page exists, or while the main page is
      // not a NavigationPage, are dropped with no sound.
      if (page == null) return;

      if (!(page is NavigationPage navigationPage)) return;

      // The message is dropped when no page in the stack has a ViewModelBase binding context.
      var lastPage = navigationPage.Navigation.NavigationStack.LastOrDefault(x => x.BindingContext is ViewModelBase);
      if (lastPage == null) return;
      var genericView = (ViewModelBase)lastPage.BindingContext;

      genericView.MessageBox.SetMessage(pushData);
      PlaySound(pushData);
    }

    private static void PlaySound(PushNotificationDataModel pushData)
    {
      var soundNotification = ChannelSound(pushData);
      var soundUri = Android.Net.Uri.Parse("android.resource://" + Android.App.Application.Context.PackageName + "/" + soundNotification);

      using (var player = MediaPlayer.Create(Android.App.Application.Context, soundUri))
      {
        player.Start();
      }
    }

    // Falls back to the default notification sound both when the message names no channel and when
    // its channel id is not in MainActivity.ChannelInfos.
    private static int ChannelSound(PushNotificationDataModel pushData)
    {
      if (string.IsNullOrEmpty(pushData.ChannelId))
      {
        return Resource.Raw.sound_notification;
      }

      var channelInfo = MainActivity.ChannelInfos.FirstOrDefault(x => x.Id == pushData.ChannelId);
      var resourceId = channelInfo?.ResourceId ?? Resource.Raw.sound_notification;
      return resourceId;
    }
  }
}
