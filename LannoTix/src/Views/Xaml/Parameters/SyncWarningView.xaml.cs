using System;
using Mobile.Forms.Core.Views.UserControls;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Models.Local;

namespace LannoTix.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncWarningView : PopupPage
    {
        /// <summary>
        /// False only for the first appearance. Any later appearance means the user came back from
        /// the sync page, so the popup closes itself.
        /// </summary>
        private bool _isFromReturn;
        public SyncWarningView()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            if (_isFromReturn)
            {
                await Navigation.PopModalAsync();
            }
            
            base.OnAppearing();

            _isFromReturn = true;
        }

        private async void CancelOfficeSync_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// On effectue une synchronisation car le mode sync du cabinet a été modifié
        /// On passe le paramètre aux réglages utilisateurs et on déclenche une synchro pleine
        /// </summary>
        private async void ToggleSync_OnClicked(object sender, EventArgs e)
        {
            var settings = UserSettings.Current;
            // Saved before the sync page opens so the full sync runs with the new setting.
            settings.SyncOffice = !settings.SyncOffice;
            settings.Save();

            await Navigation.PushModalAsync(new SynchronizationView(false));
        }
    }
}
