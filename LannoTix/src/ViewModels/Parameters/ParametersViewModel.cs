/*
 * Backs a settings page whose constructor reads the runtime platform and app configuration once,
 * to decide which parameter sections are visible and how the SMS section is labelled. It also
 * reads the app version from the resolved device API. Every property setter ignores an unchanged
 * value and otherwise raises a change notification, so the view refreshes only on real changes.
 * DeleteCachedData wipes the local database, resets the stored database version to 1, then
 * reinitialises the database for the current user, reporting progress through Message.
 */
using System;
using System.Threading.Tasks;
using LannoTix.DataAccessLayer;
using LannoTix.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Parameters
{
    public class ParametersViewModel : PageViewModelBase
    {
        #region Properties

        private string _message;

        public string Message
        {
            get => _message;

            set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal)) return;
                _message = value;
                RaisePropertyChanged();
            }
        }


        private string _version;

        public string Version
        {
            get => _version;

            set
            {
                if (string.Equals(_version, value, StringComparison.Ordinal)) return;
                _version = value;
                RaisePropertyChanged();
            }
        }


        private bool _showNotificationParameters;

        public bool ShowNotificationParameters
        {
            get => _showNotificationParameters;
            set
            {
                if (_showNotificationParameters == value) return;
                _showNotificationParameters = value;
                RaisePropertyChanged();
            }
        }

        private bool _showSMSParameters;

        public bool ShowSMSParameters
        {
            get => _showSMSParameters;
            set
            {
                if (_showSMSParameters == value) return;
                _showSMSParameters = value;
                RaisePropertyChanged();
            }
        }


        private string _smsParameterName;

        public string SmsParameterName
        {
            get => _smsParameterName;

            set
            {
                if (string.Equals(_smsParameterName, value, StringComparison.Ordinal)) return;
                _smsParameterName = value;
                RaisePropertyChanged();
            }
        }


        private bool _showSyncParameters;

        public bool ShowSyncParameters
        {
            get => _showSyncParameters;
            set
            {
                if (_showSyncParameters == value) return;
                _showSyncParameters = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public ParametersViewModel() 
        {
            var platform = Device.RuntimePlatform;

            // The negated pair is the same as platform == "iOS" || platform == "Android", so
            // notification parameters show only on those two platforms and only when the app is
            // not the SMS app. On "WPF" this is false whatever the configuration.
            ShowNotificationParameters = !(platform != "iOS" && platform != "Android") && AppConfig.IsNotSmsApp;
            ShowSMSParameters = platform == "iOS" || platform == "Android";

            // Only the SMS app running on Android gets the longer label. Every other combination,
            // including the SMS app on iOS, gets "SMS".
            SmsParameterName = AppConfig.IsSmsApp && platform == "Android"
                ? "Rappels SMS"
                : "SMS";

            // Sync with the practice software is offered only on the WPF platform, so it is hidden
            // on iOS and Android.
            ShowSyncParameters = platform == "WPF";

            // The version is read once at construction and is not refreshed afterwards.
            Version = MobileUnity.Resolve<IDeviceApi>().Version;
        }

        #endregion

        #region Methods

        public async Task DeleteCachedData()
        {
            // The progress text is set before the first await, so the view can show it while the
            // deletion runs.
            Message = "Traitement en cours...";

            await DbAccessor.Current.DeleteDatabase();

            var userSettings = UserSettings.Current;
            // The version is reset and saved before InitializeDb runs, so the value stored while
            // the database is recreated is 1 and not the deleted database's version.
            userSettings.DatabaseVersion = 1;
            userSettings.Save();
            
            // If either await throws, the final assignment is skipped and Message keeps the
            // progress text.
            await DbAccessor.Current.InitializeDb(userSettings.Username);
            Message = "Données locales supprimées";
        }

        #endregion
    }
}
