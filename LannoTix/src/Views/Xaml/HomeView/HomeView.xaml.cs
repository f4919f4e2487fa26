/*
 * Builds the home screen that routes the user to the app's other pages, and handles launch-time
 * prompts. The constructor records the push payload, takes the XAML-created view model, counts
 * this launch for the rating prompt and, on phones, adds a blurred background and logo. Each
 * OnAppearing may ask for notification permission, open the page named by a pending push, show the
 * rating prompt and start a resynchronization. The rating fields set in InitializeRating are read
 * later by ManageRateItem, RateApp_OnTapped and ShowRateQuestion, so construction must come first.
 * Most tap handlers play a tap animation and then push a page.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using LannoTix.Extensions;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.PagesBase;
using LannoTix.Views.WPF;
using LannoTix.Views.Xaml.Agenda;
using LannoTix.Views.Xaml.Parameters;
using LannoTix.Views.Xaml.PatientsView;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using Plugin.Connectivity;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.HomeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        private static readonly string BackgroundResource = "landing.jpg";
        private static readonly string LogoResource = "logo.png";
        /// <summary>
        /// Settings keys for the rating flags; they stay null on WPF, where every rating path
        /// returns early.
        /// </summary>
        private string _hasRatedKey;
        private string _rateLaterKey;
        private ISettingsAccessor _settingsAccessor;
        private int _launchCount;
        private readonly HomeViewModel _homeViewModel;
        /// <summary>
        /// Payload from the notification that launched the page; OpenPushData sets it to null after
        /// its first use.
        /// </summary>
        private PushNotificationDataModel _pushData;
        /// <summary>
        /// Skips the next resync check, so the appearance that follows closing the synchronization
        /// modal does not start another one.
        /// </summary>
        private bool _hasResynced;

        public HomeView(PushNotificationDataModel pushData)
        {
            _pushData = pushData;
            InitializeComponent();
            // The view model is the BindingContext created by the XAML, so this cast must come
            // after InitializeComponent.
            _homeViewModel = (HomeViewModel) BindingContext;
            InitializeRating();
            Title = AppConfig.IsSmsApp ? "Rappels SMS MonRdvKiné" : "MonRdvKiné";
            TabletAdaptation();
        }

        private void TabletAdaptation()
        {
            // Only phones on iOS or Android get the branded layout; tablets and other platforms
            // keep the XAML layout and navigation bar.
            if (Device.Idiom != TargetIdiom.Tablet && (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android))
            {
                NavigationPage.SetHasNavigationBar(this, false);
                var background = new CachedImage
                {
                    Source = LocalImageSource.FromFile(BackgroundResource),
                    Aspect = Aspect.AspectFill,
                };
                if (Device.RuntimePlatform == Device.iOS)
                {
                    background.Transformations.Add(new BlurredTransformation
                    {
                        Radius = 40
                    });
                }
                else
                {
                    background.Transformations.Add(new BlurredTransformation
                    {
                        Radius = 200
                    });
                }
                var logo = new CachedImage
                {
                    Source = LocalImageSource.FromFile(LogoResource),
                    HeightRequest = 140,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 20),
                };
                // Both inserts go to index 0, so the background ends up first and the logo second;
                // the background is therefore drawn behind the logo and the existing content.
                ContentGrid.Children.Insert(0, logo);
                ContentGrid.Children.Insert(0, background);
                // A top margin of 180 equals the logo's 20 top margin plus its 140 height plus its
                // 20 bottom margin, so the icons start just below the logo.
                IconsPanel.Margin = new Thickness(40, 180, 40, 0);
                IconsPanel.SeperatorSize = 20;
            }
        }

        protected async override void OnAppearing()
        {
            // The trace button is shown only for developer users; nothing here hides it again.
            if (UserSettings.Current.IsDevelopper)
            {
                TraceButton.IsVisible = true;
            }

            // The permission page is shown modally, and only while neither notification flag has
            // been set.
            if (!UserSettings.Current.HasPopNotificationsParameters && !UserSettings.Current.HasRequestNotificationsOnIos)
            {
                await Navigation.PushModalAsync(new NavigationPageBase(new PageWrapper<ActivatePushNotificationsView>(new ActivatePushNotificationsView(true))));
            }
            // The push page and the rating check start together; the method waits for both before
            // it checks for a resync.
            await Task.WhenAll(OpenPushData(), ManageRateItem());
            // This flag alternates: an appearance that opens the synchronization modal sets it,
            // and the next appearance (normally after the modal closes) clears it without calling
            // Initialize. A third appearance checks again.
            if (!_hasResynced)
            {
                // A true result from Initialize is what opens the synchronization modal.
                if (await _homeViewModel.Initialize())
                {
                    await Navigation.PushModalAsync(new SynchronizationView(true));
                    _hasResynced = true;
                }
            }
            else
            {
                _hasResynced = false;
            }
            base.OnAppearing();
        }

        private async Task OpenPushData()
        {
            if (_pushData == null)
            {
                return;
            }

            // The helper maps the payload to a page; a null page opens nothing.
            Page page = await PushNotificationHelper.GetPageToOpen(_pushData);
            if (page != null)
            {
                await Navigation.PushAsync(page);
            }

            // The payload is cleared even when no page was found, so it is handled only once per
            // instance.
            _pushData = null;
        }

        /// <summary>
        /// Counts launches for the rating prompt. On Android the rated and rate-later flags use
        /// fixed keys and persist across versions; elsewhere the version is added to the key, so
        /// each new version can prompt again.
        /// </summary>
        private void InitializeRating()
        {
            if (Device.RuntimePlatform == "WPF")
            {
                return;
            }
            _settingsAccessor = MobileUnity.Resolve<ISettingsAccessor>();
            var version = MobileUnity.Resolve<IDeviceApi>().Version;
            if (Device.RuntimePlatform == Device.Android)
            {
                _hasRatedKey = "hasRated";
                _rateLaterKey = "rateLater";
            }
            else
            {
                _hasRatedKey = "hasRated" + version;
                _rateLaterKey = "rateLater" + version;
            }
            // The launch counter is always per version. For example, if the stored value for this
            // version is 4, it becomes 5 and is written back, which reaches the prompt threshold
            // in ManageRateItem.
            var key = "launchCount" + version;
            _launchCount = _settingsAccessor.ReadInt(key);
            _launchCount += 1;
            _settingsAccessor.Add(key, _launchCount);
        }

        /// <summary>
        /// Decides how rating is offered. After a rating, the menu item is hidden. Before the fifth
        /// launch of a version, nothing changes. From then on, a rate-later choice shows the menu
        /// item and otherwise the question is asked, but only while the device is online.
        /// </summary>
        private async Task ManageRateItem()
        {
            // The SMS build and WPF skip rating entirely; on WPF this also avoids the settings
            // accessor, which InitializeRating never resolved there.
            if (AppConfig.IsSmsApp || Device.RuntimePlatform == "WPF")
            {
                return;
            }
            if (_settingsAccessor.ReadBoolean(_hasRatedKey))
            {
                RateItem.IsVisible = false;
            }
            else if (_launchCount >= 5)
            {
                // Once rate-later is stored the question is not asked again, only the menu item is
                // shown.
                if (_settingsAccessor.ReadBoolean(_rateLaterKey))
                {
                    RateItem.IsVisible = true;
                }
                else
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        await ShowRateQuestion();
                    }
                }
            }
        }

        /// <summary>
        /// Tapping the menu item marks the app as rated before opening the store rating, so later
        /// launches hide the item.
        /// </summary>
        private async void RateApp_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate now");
            _settingsAccessor.Add(_hasRatedKey, true);
            RateItem.IsVisible = false;
            MobileUnity.Resolve<IDeviceApi>().RateApp();
        }

        /// <summary>
        /// Yes records a rating and opens the store rating. Plus tard explains where to rate later,
        /// stores the rate-later flag and shows the menu item. Both paths also send a tracking
        /// event.
        /// </summary>
        private async Task ShowRateQuestion()
        {
            if (await DisplayAlert("Noter MonRdvKiné", "Que diriez-vous de noter l'application?", "Oui", "Plus tard"))
            {
                MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate now");
                _settingsAccessor.Add(_hasRatedKey, true);
                RateItem.IsVisible = false;
                MobileUnity.Resolve<IDeviceApi>().RateApp();
            }
            else
            {
                await DisplayAlert("Noter plus tard", "Vous pourrez noter l'application depuis la page d'accueil.", "Ok");
                MobileUnity.Resolve<ITracker>().Send("Store", "Rate", "Rate later");
                _settingsAccessor.Add(_rateLaterKey, true);
                RateItem.IsVisible = true;
            }
        }

        private async void NavigateToAgenda_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new AgendaViewV2());
        }

        private async void NavigateToPatients_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new PatientsTabbedView());
        }

        private async void NavigateToParameters_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Tablets get ParametersView with false; every other idiom gets WpfParametersView.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                await Navigation.PushAsync(new ParametersView(false));
            }
            else
            {
                await Navigation.PushAsync(new WpfParametersView());
            }
        }

        private async void NavigateToNewPatient_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new PatientEditView());
        }

        private async void NavigateToSMSReminder_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The SMS build opens the reminder sender; the other build opens SmsAppInformation
            // instead.
            if (AppConfig.IsSmsApp)
            {
                await Navigation.PushAsync(new Reminders.SendRemindersView());
            }
            else
            {
                await Navigation.PushAsync(new Reminders.SmsAppInformation(false));
            }
        }

        private async void NavigateToNotifications_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new CurrentDayViews.LastNotificationsView());
        }

        private async void NavigateToAppointmentsToDo_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new AppointmentViews.AppointmentToDoView());
        }

        private async void NavigateToNewAppointment_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The patient list gets a callback, so picking a patient continues to the
            // new-appointment page rather than opening the patient.
            var view = new PatientsListView(NewAppointmentPatientsCallBack);
            view.SetViewModel(new PatientsViewModel());
            await Navigation.PushAsync(view);
        }

        private async void NavigateToNewDocument_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Documents.NewDocumentView(false, null, Documents.NewDocumentAction.None));
        }

        private async void NavigateToDocuments_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.Documents.DocumentsView());
        }

        private async Task NewAppointmentPatientsCallBack(Patient x)
        {
            // The chosen patient's Id is passed with true to NewAppointment, which is pushed on
            // top of the patient list.
            await Navigation.PushAsync(new NewAppointment(x.Id, true));
        }

        private async void NavigateToUpdates_OnTapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NewVersionView(null));
        }

        private async void NavigateToUpload_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.Documents.CurrentUploadsView(null));
        }

        private async void NavigateToNewNote_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.Notes.CreateOrUpdateNoteView());
        }

        private async void NavigateToMyNotes_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.Notes.NotesListView());
        }

        private async void NavigateToSMSAll_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.SMS.SmsAllView());
        }

        private async void NavigateToSMSLogs_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Reminders.SmsLogsView());
        }

        private async void NavigateToSMSDay_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.SMS.SmsByDayView(SmsType.ByDay));
        }

        private async void NavigateToVideos_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Videos.VideoListView());
        }

        private async void NavigateToAppointmentSummaries_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.SMS.SmsSummariesView());
        }

        private async void NavigateToSMS_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The seen flag is saved before navigating; the new marker on the item is cleared only
            // after the push completes.
            UserSettings.Current.HasSeenNewSmsView = true;
            UserSettings.Current.Save();
            await Navigation.PushAsync(new Views.Xaml.SMS.SmsView());
            SmsItem.IsNew = false;
        }

        private async void NavigateToSMSTraces_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new Views.Xaml.SyncTraceViews.SyncTraceListView());
        }

        private async void Logout_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Replacing MainPage drops the whole navigation stack, so the user cannot go back to
            // the home page after logout.
            await HomeViewModel.Logout();
            Application.Current.MainPage = new LoginView(null);
        }

        private async void Contact_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            MobileUnity.Resolve<ITracker>().Send("Contact", "Contact", "");
            var view = new ContactView();
            view.SetType(ContactType.Contact);
            // The contact page is shown modally and set to ContactType.Contact before it is
            // pushed.
            await Navigation.PushModalAsync(view);
        }

        private async void Phone_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The call is placed only when the user confirms and the device reports that it can
            // make phone calls; otherwise nothing happens.
            var response = await DisplayAlert("Appeler le 0100 000 000?", "", "oui", "retour");
            if (!response)
            {
                return;
            }
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+33100000000");
        }

        private async void NavigateToPhoneBook_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new PhoneBookView());
        }

        private async void NavigateToQrCodes_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new QrCodeView());
        }
    }
}
