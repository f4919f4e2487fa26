/*
 * Code-behind for a page that sends SMS messages through a view model taken from the XAML-set
 * binding context. Appearing, toggling, text edits and date changes each ask the view model to
 * recompute its stats. Sending first obtains phone-state permission, re-asking while the user
 * chooses to retry, then SMS permission, and closes the page only after a successful send.
 */
using System;
using LannoTix.Views.PagesBase;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Mobile.Core.Helpers;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Interfaces;
using LannoTix.Services;
using Plugin.Permissions;

namespace LannoTix.Views.Xaml.SMS
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsAllView : ContentPageBase
    {
        private readonly ViewModels.Sms.SmsAllViewModel _smsAllViewModel;
        
        public SmsAllView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the binding context is set by the XAML; a
            // context of another type makes the cast throw.
            _smsAllViewModel = (ViewModels.Sms.SmsAllViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _smsAllViewModel.RefreshStats();
        }
        
        private async void RefresfStats_OnToggled(object sender, ToggledEventArgs e)
        {
            await _smsAllViewModel.RefreshStats();
        }
        
        private async void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The field is null until the constructor assigns it, so events raised before that
            // assignment are skipped.
            if (_smsAllViewModel != null)
            {
                await _smsAllViewModel.RefreshStats();
            }
        }
        
        private async void Send_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // Send the sms
            if (!await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission())
            {
                // Repeats until permission is granted; choosing the cancel button makes
                // DisplayAlert return false and ends the handler without sending.
                do
                {
                    if (!await this.DisplayAlert("Rappel SMS impossible", "Vous devez autoriser l'application afin d'envoyer des SMS. Vous pouvez également le faire depuis les paramètres du téléphone", "Réessayer", "Annuler"))
                        return;
                } while (!await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission());
            }

            var res = await NavigationService.RequestPermission<SmsPermission>(Plugin.Permissions.Abstractions.Permission.Sms);
            
            if (res)
            {
                // When Send reports failure, the page stays open so the user can retry.
                if (await _smsAllViewModel.Send())
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
               await this.DisplayAlert("SMS non envoyés", "Vous devez autoriser l'application afin d'envoyer des SMS.", "Ok");
            }
        }

        private async void NullableDatePicker_OnDateChanged(object sender, DateTime? e)
        {
            if (_smsAllViewModel != null)
            {
                await _smsAllViewModel.RefreshStats();
            }
        }
    }
}
