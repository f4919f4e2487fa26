/*
 * Drives the login screen, signing a user in either automatically from saved settings or from the
 * typed credentials, then preparing local storage and synchronization. AutoConnect and Connect run
 * their work on the thread pool through Task.Run, so every change the screen sees is sent back
 * through App.InvokeOnMainThread. AutoConnectAsync tries, in order, offline entry, a payload token
 * test when the version changed or a week has passed, a plain token test, and finally the full
 * credential login in ConnectAsync. Every successful path ends in ConfigureSettings, which stores
 * the credentials, initializes the per-user database and settings, and runs the first sync.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Services;
using LannoTix.WebServices;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
// ReSharper disable PossibleInvalidOperationException

namespace LannoTix.ViewModels.Account
{
	public class LoginViewModel : ViewModelBase
	{
		bool isLogging;
		public bool IsLogging
		{
			get => isLogging;
			set
			{
				// The change notification is raised only when the value actually changes; the
				// string properties below do the same using ordinal comparison.
				if (isLogging == value) return;
				isLogging = value;
				RaisePropertyChanged(nameof(IsLogging));
			}
		}

		string login;
		public string Login
		{
			get => login;
			set
			{
				if (string.Equals(login, value, StringComparison.Ordinal)) return;
				login = value;
				RaisePropertyChanged(nameof(Login));
			}
		}

		
		string message;
		public string Message
		{
			get => message;
			set
			{
				if (string.Equals(message, value, StringComparison.Ordinal)) return;
				message = value;
				RaisePropertyChanged(nameof(Message));
			}
		}

		string inProgressMessage;
		public string InProgressMessage
		{
			get => inProgressMessage;
			set
			{
				if (string.Equals(inProgressMessage, value, StringComparison.Ordinal)) return;
				inProgressMessage = value;
				RaisePropertyChanged(nameof(InProgressMessage));
			}
		}

		string password;
		public string Password
		{
			get => password;
			set
			{
				if (string.Equals(password, value, StringComparison.Ordinal)) return;
				password = value;
				RaisePropertyChanged(nameof(Password));
			}
		}

		string url;
		public string Url
		{
			get => url;
			set
			{
				if (string.Equals(url, value, StringComparison.Ordinal)) return;
				url = value;
				RaisePropertyChanged(nameof(Url));
			}
		}

		public LoginViewModel()
		{	
		}

		/// <summary>
		/// Runs the whole automatic sequence off the calling thread and yields true once the user
		/// is signed in.
		/// </summary>
		public async Task<bool> AutoConnect()
		{
			return await Task.Run(AutoConnectAsync);
		}

		public async Task<bool> Connect()
		{
			return await Task.Run(ConnectAsync);
		}

		/// <summary>
		/// Yields true only when online, the settings say a new-version notice is due, and the
		/// version service returns at least one entry.
		/// </summary>
		public async Task<bool> CheckVersion()
		{
			try
			{
				if (!MobileUnity.Resolve<IConnectivity>().IsConnected) return false;
				if (!GlobalSettings.Current.ShouldNotifyNewVersion()) return false;
					
				IsLogging = true;
				var versions = await MobileUnity.Resolve<VersionService>().LastVersions();

				return versions?.Any() == true;
			}
			finally
			{
				// Also runs on the early returns, where IsLogging is already false, so the
				// equality guard makes it a no-op.
				IsLogging = false;
			}
		}

		async Task<bool> AutoConnectAsync()
		{
			var globalSettings = GlobalSettings.Current;
			// Nothing is attempted unless the saved settings allow automatic login.
			if (!globalSettings.AutoLogin()) return false;
			
			App.InvokeOnMainThread(() =>
				{
					Login = globalSettings.LastUsername;
				}
			);

			string passwordClean;
			{
				var fileService = MobileUnity.Resolve<IFileService>();
				var cypheredPassword = globalSettings.LastPassword;
				passwordClean = fileService.DecypherString(cypheredPassword);
			}

			MobileUnity.Resolve<ITracker>().Send("App", "Auto Connect");

			// Offline, the last user's database and settings are opened without checking any
			// password, and the method reports success.
			if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
			{
				await DbAccessor.Current.InitializeDb(globalSettings.LastUsername);
				UserSettings.Initialize(globalSettings.LastUsername);
				if (Device.RuntimePlatform == Device.Android)
				{
					MobileUnity.Resolve<IServiceManager>()?.StartBackgroundService();
				}
				return true;
			}

			// Online, a stored password is required, because the final fallback posts the
			// credentials again.
			if (string.IsNullOrEmpty(passwordClean)) return false;
			
			App.InvokeOnMainThread(()=>{
			                      	IsLogging = true;
			                      	InProgressMessage = "Connexion en cours...";
			                      	Password = passwordClean;
			                      	Login = globalSettings.LastUsername;
			                      }
			);

			// Login and Password are also assigned directly, so the token tests and ConnectAsync
			// read them no matter when the main-thread dispatch runs.
			Login = globalSettings.LastUsername;
			Password = passwordClean;

			var loginService =  new  AuthRestService();
			
			// if application has version, test token
			var currentDevice = MobileUnity.Resolve<IDeviceApi>();
			var currentVersion = currentDevice.Version;
			
			// Logged in an older version, or more then 1 week ago
			var userSettings = UserSettings.Current;
			var now = MobileUnity.Resolve<IDateTimeService>().Now;
			// For example, if the last recorded login was 8 days ago, TotalDays is 8, which is at
			// least 7, so the payload test runs even when the version is unchanged.
			if (currentVersion != userSettings.LastLoggedVersion || 
			    (now - userSettings.LastLoggedVersionDate).TotalDays>=7)
			{
				// Test auto login
				IsNewVersion = true;
				if (await loginService.TestTokenWithPayload())
				{
					userSettings.LastLoggedVersion = currentVersion;
					userSettings.LastLoggedVersionDate = now;
					userSettings.Save();

					return await ConfigureSettings(Login, Password,null);
				}
			}
			
			// Reached when the version check was skipped or the payload test failed;
			// ConfigureSettings is passed a null token, so the stored identity token is kept.
			if (await loginService.TestToken())
			{
				return await ConfigureSettings(Login, Password,null);
			}

			return await ConnectAsync();
		}

		bool isNewVersion;
		public bool IsNewVersion
		{
			get => isNewVersion;
			private set
			{
				if (isNewVersion == value) return;
				isNewVersion = value;
				RaisePropertyChanged(nameof(IsNewVersion));
			}
		}
		
		async Task<bool> ConnectAsync()
		{
			App.InvokeOnMainThread(()=>{
					IsLogging = true;
					InProgressMessage = "Connexion en cours...";			                      	
			                      }
			);

			try
			{

				// Each early return goes through ReturnMessage, which shows the text and yields
				// false; the finally block still clears IsLogging.
				if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
				{
					return ReturnMessage("Vous êtes actuellement hors ligne. Connectez vous à internet.");
				}
				
				// verif les datas from the login.xaml component
				if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password))
				{
					return ReturnMessage("Saisissez vos identifiants et mot de passe");
				}
				
					var loginService = MobileUnity.Resolve<IAuthService>();

					var response = await loginService.Post(Login, Password);

					if (loginService.IsSuccess)
					{
						return await ConfigureSettings(Login, Password, response.Token);
					}
					
					var globalSettings = GlobalSettings.Current;
					// Offline usage possible
					if (loginService.Status == HttpStatusCode.ServiceUnavailable
						&& globalSettings.AutoLogin()
						&& MatchesStoredCredentials())
					{
						return await ConfigureSettings(Login, Password, null);
					}
					
					var message = loginService.GetErrorMessage();

					// Any other failure turns off automatic connection, so the next start will not
					// retry with these credentials.
					globalSettings.AutoConnect = false;
					GlobalSettings.Save();

					return ReturnMessage(message);
				}
			finally
			{
				App.InvokeOnMainThread(()=>{
					IsLogging = false;
				});
			}

		}
		
		/// <summary>
		/// Compares the typed credentials with the saved ones; an empty or undecipherable stored
		/// password never matches.
		/// </summary>
		bool MatchesStoredCredentials()
		{
			var globalSettings = GlobalSettings.Current;
			if (!string.Equals(Login, globalSettings.LastUsername, StringComparison.Ordinal)) return false;
			var storedPassword = MobileUnity.Resolve<IFileService>().DecypherString(globalSettings.LastPassword);
			return !string.IsNullOrEmpty(storedPassword)
			       && string.Equals(Password, storedPassword, StringComparison.Ordinal);
		}

		/// <summary>
		/// Always yields false, so callers can return its result directly as a failed login.
		/// </summary>
		bool ReturnMessage(string message)
		{
			App.InvokeOnMainThread(()=>{
				Message = message;
			});
			return false;
		}

		async Task<bool> ConfigureSettings(string username, string password, string currentIdentityToken)
		{
			MobileUnity.Resolve<ITracker>().Send("App", "Connected");
			await DbAccessor.Current.InitializeDb(username);
			var globalSetting = GlobalSettings.Current;

			// Auto connect
			var fileService = MobileUnity.Resolve<IFileService>();
			globalSetting.AutoConnect = true;
			globalSetting.LastUsername = username;
			// The password is stored only in ciphered form; AutoConnectAsync deciphers it on the
			// next start.
			globalSetting.LastPassword = fileService.CypherString(password);
			GlobalSettings.Save();
			
			
			UserSettings.Initialize(username);
			
			// A null or empty token leaves any identity token already saved in the user settings
			// unchanged.
			if (!string.IsNullOrEmpty(currentIdentityToken))
			{
				UserSettings.Current.IdentityToken = currentIdentityToken;
			}

			UserSettings.Current.Save();
			
			var trace =  GlobalSettings.Current.AddSyncTrace(Models.Sync.SyncType.Start);
			trace.StartTimer();
			try
			{
				InProgressMessage = "Synchronisation en cours...";
				// On Android the background service is started first, and the full refresh is
				// skipped for the SMS build; every other platform always refreshes.
				if (Device.RuntimePlatform == Device.Android)
				{
					trace.AddStep("Starting background service");
					MobileUnity.Resolve<IServiceManager>()?.StartBackgroundService();
					trace.AddStep("Background service started");
					if (!AppConfig.IsSmsApp)
					{
						await new SynchronizationViewModel(true).RefreshAll();
						trace.AddStep("All refreshed");
					}
				}
				else
				{
					await new SynchronizationViewModel(true).RefreshAll();
					trace.AddStep("All refreshed");
				}

				if (Device.RuntimePlatform == Device.WPF)
				{
					await LogHelper.SendExceptions();
					trace.AddStep("Exception sent");
				}

				InProgressMessage = "Synchronisation terminée";

				await PushTokenService.SendPushToken();
				trace.AddStep("Token pushed");
			}
			catch (Exception e)
			{
				trace.SetExceptionInfo(e, "Start exception");
			}
			finally
			{
				trace.StopTimer();
				// Saved once more after the timer stops, so the finished trace taken from these
				// settings is part of what gets written.
				GlobalSettings.Save();
			}

			return true;
		}
	}
}
