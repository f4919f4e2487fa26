/*
 * Drives the SMS phone's sign-in and what follows it, each test starting a fresh phone with
 * SmsPhone.StartAsync. Results are read from the screen dump, the device log, the global and user
 * settings, or the server's store. ToHome is the shared route to the home page: sign-in, then
 * Valider on the first-run settings and Retour past the notifications offer, in that order. The
 * cases cover auto-login, offline starts, account creation, version update, permission checks,
 * push opt-in, log-out, launch counting and the home's tiles.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.AndroidSMS.Activities;
using LannoTix.Models.Local;
using LannoTix.Models.Sync;
using LannoTix.Server;
using LannoTix.Tests.Support;
using LannoTix.ViewModels.Account;
using Microsoft.Extensions.DependencyInjection;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace LannoTix.Tests.Jobs.PhoneSms
{
    /// <summary>The SMS phone: sign-in, account, new version, permissions, push opt-in, home, log-out.</summary>
    public class SignInJobsTests
    {
        /// <summary>Signs in, validates the first-run settings and leaves the notifications offer.</summary>
        internal static void ToHome()
        {
            SmsPhone.SignIn();
            Screen.Tap("Valider");
            Screen.Tap("Retour");
        }

        [Fact]
        public async Task ManualSignInOpensTheUsersDatabaseAndTurnsAutoConnectOn()
        {
            await using var phone = await SmsPhone.StartAsync();
            SmsPhone.SignIn();

            // A first manual sign-in lands on the settings page, not on the home.
            Assert.Contains("ParametersView \"Paramètres\"", Screen.Show());
            Assert.True(GlobalSettings.Current.AutoLogin());
            Assert.Equal("kine.martin", GlobalSettings.Current.LastUsername);
            Assert.Contains(GlobalSettings.Current.SyncTraces, t => t.SyncType == SyncType.Start);
            // The database file name includes the signed-in user name, so its presence shows that
            // user's database was opened.
            Assert.True(File.Exists(Path.Combine(Phone.DataDir, "files", "db-v8-kine.martin.dat")));
        }

        [Fact]
        public async Task SignInWithoutCredentialsAsksForThem()
        {
            await using var phone = await SmsPhone.StartAsync();
            Screen.Tap("Se connecter");

            Assert.Contains("Saisissez vos identifiants et mot de passe", Screen.Show());
        }

        [Fact]
        public async Task SignInOfflineSaysToConnect()
        {
            await using var phone = await SmsPhone.StartAsync();
            CrossConnectivity.Force(false);
            SmsPhone.SignIn();

            Assert.Contains("Vous êtes actuellement hors ligne. Connectez vous à internet.", Screen.Show());
        }

        [Fact]
        public async Task TheNextStartSignsInAutomatically()
        {
            await using var phone = await SmsPhone.StartAsync();
            ToHome();
            Phone.Launch(typeof(MainActivity));
            HeadlessPlatform.RunUntilIdle();

            // ToHome left auto-login on, so relaunching the activity reaches the home without
            // credentials.
            Assert.Contains("HomeView", Screen.Show());
        }

        [Fact]
        public async Task AnOfflineStartOpensTheLastUsersDatabaseWithoutChecking()
        {
            await using var phone = await SmsPhone.StartAsync();
            ToHome();
            // Offline, the relaunch still reaches the home by opening the database kept from the
            // previous sign-in.
            CrossConnectivity.Force(false);
            Phone.Launch(typeof(MainActivity));
            HeadlessPlatform.RunUntilIdle();

            Assert.Contains("HomeView", Screen.Show());
        }

        [Fact]
        public async Task ATakenIdentifierIsRefusedThenTheCreatedAccountCanSignIn()
        {
            await using var phone = await SmsPhone.StartAsync();
            Screen.Tap("Créer un compte");
            Screen.Tap("Praticien");
            // The account pages are modal, so the view model comes from the last modal page rather
            // than from MainPage.
            var vm = (CreateAccountViewModel)Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext;
            FillAccount(vm, "kine.martin");
            Assert.Contains("Cet identifiant est déjà utilisé.", Screen.Show());

            // Modifier returns to the steps, and FillAccount refills every field with a user name
            // that is not taken.
            Screen.Tap("Modifier");
            FillAccount(vm, "louis.petit");
            Assert.Contains("Compte créé", Screen.Show());
            Screen.Tap("Fermer");
            Screen.Tap("Retour");
            // The account just created signs in with the password that FillAccount set.
            SmsPhone.SignIn("louis.petit", "secret1");
            Assert.Contains("ParametersView", Screen.Show());
        }

        /// <summary>The three steps (the entries have neither name nor placeholder: their view model takes the input), then the summary.</summary>
        private static void FillAccount(CreateAccountViewModel vm, string userName)
        {
            vm.LastName = "Petit";
            vm.FirstName = "Louis";
            Screen.Tap("Continuer");
            vm.Email = "louis.petit@example.org";
            vm.UserName = userName;
            vm.Password = "secret1";
            Screen.Tap("Continuer");
            vm.Address = "3 rue Haute";
            vm.Zipstr = "69001";
            vm.City = "Lyon";
            Screen.Tap("Continuer");
            Screen.Tap("Creer mon compte");
        }

        [Fact]
        public async Task AnOlderVersionShowsTheNewOneAndOpensItsDownloadPage()
        {
            // Starting as 0.9.0 puts the app behind the 1.0.0 that the update page then shows.
            await using var phone = await SmsPhone.StartAsync(version: "0.9.0");
            SmsPhone.SignIn();
            // The work queued at sign-in may check the day's version first (its notification): the home's tile then shows it.
            if (!Screen.Show().Contains("NewVersionView"))
            {
                Screen.Tap("Valider");
                Screen.Tap("Retour");
                Screen.Tap("Mettre à jour");
            }
            Assert.Contains("Version : 1.0.0", Screen.Show());

            Screen.Tap("Mettre à jour maintenant");
            // The device log records the download page being opened, matched by a fragment of its
            // target.
            Assert.Contains("RappelsSms#download", phone.Device.ToString());
        }

        [Fact]
        public async Task MissingPermissionsKeepTheCheckPageUntilGranted()
        {
            // With granted false, the phone starts without its runtime permissions, so sign-in
            // stops on the permission check page.
            await using var phone = await SmsPhone.StartAsync(granted: false);
            SmsPhone.SignIn();
            Assert.Contains("Vérification des autorisations", Screen.Show());

            Screen.Tap("Vérifier");
            // Each Vérifier asks for the next missing permission: phone state first, then SMS
            // sending once phone state is granted.
            Assert.Contains("asks for android.permission.READ_PHONE_STATE", phone.Device.ToString());
            Phone.SetPermission("READ_PHONE_STATE", true);
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            Screen.Tap("Vérifier");
            Phone.SetPermission("SEND_SMS", true);
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            // With both permissions granted, no line reads Refusé, and Continuer reaches the
            // settings page.
            Assert.DoesNotContain("Refusé", Screen.Show());

            Screen.Tap("Continuer");
            Assert.Contains("ParametersView", Screen.Show());
        }

        [Fact]
        public async Task NotificationOptInKeepsTheChosenNotifications()
        {
            await using var phone = await SmsPhone.StartAsync();
            SmsPhone.SignIn();
            Screen.Tap("Valider");
            Screen.Tap("Activer");
            Screen.Tap("Nouveau document");
            Screen.Tap("Valider");

            Assert.Contains("HomeView", Screen.Show());
            // Choosing a notification on opt-in marks the notification settings as set and moves
            // the type away from int.MaxValue.
            Assert.True(UserSettings.Current.HasPopNotificationsParameters);
            Assert.NotEqual(int.MaxValue, UserSettings.Current.PushNotificationType);
        }

        [Fact]
        public async Task NotificationsAllowedInTheSettingsOpenTheChoiceOnComingBack()
        {
            await using var phone = await SmsPhone.StartAsync();
            Phone.SetPermission("POST_NOTIFICATIONS", false);
            SmsPhone.SignIn();
            Screen.Tap("Valider");
            Screen.Tap("Activer");
            // The permission is refused again after Activer, so the app opens the system
            // notification settings, as the device log shows.
            Phone.SetPermission("POST_NOTIFICATIONS", false);
            HeadlessPlatform.RunUntilIdle();
            Assert.Contains("APP_NOTIFICATION_SETTINGS", phone.Device.ToString());

            // Allowed in the settings, then the back button to the app.
            Phone.SetPermission("POST_NOTIFICATIONS", true);
            // The back press is queued on the main thread, as a return from the settings would
            // arrive, so the app resumes and shows the notification choice.
            Device.BeginInvokeOnMainThread(() => Phone.Back());
            HeadlessPlatform.RunUntilIdle();

            Assert.Contains("Nouveau document", Screen.Show());
        }

        [Fact]
        public async Task LogOutTakesThePhonesPushTokenOffTheServer()
        {
            await using var phone = await SmsPhone.StartAsync();
            ToHome();
            await Phone.NewToken("jeton-1");
            HeadlessPlatform.RunUntilIdle();
            // The server store's private token map is read by reflection, and the same reference
            // is checked again after log-out.
            var tokens = (IDictionary)typeof(Store).GetField("_pushTokens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(phone.Server.App.Services.GetRequiredService<Store>());
            Assert.True(tokens.Contains("jeton-1"));

            Screen.Tap("Déconnexion");

            Assert.False(tokens.Contains("jeton-1"));
        }

        [Fact]
        public async Task AStartCountsOneLaunch()
        {
            await using var phone = await SmsPhone.StartAsync();
            ToHome();

            // The launch count key carries the app version, and the single start through ToHome
            // sets it to 1.
            Assert.Equal(1, MobileUnity.Resolve<ISettingsAccessor>().ReadInt("launchCount1.0.0"));
        }

        [Fact]
        public async Task TheSmsHomeShowsTheSmsTilesOnly()
        {
            await using var phone = await SmsPhone.StartAsync();
            ToHome();

            var screen = Screen.Show();
            // Only SMS tiles appear: the SMS summary tile is present and the agenda tile is
            // absent.
            Assert.Contains("Récapitulatif par SMS", screen);
            Assert.DoesNotContain("Agenda", screen);
        }
    }
}
