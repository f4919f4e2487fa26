/*
 * Builds the third account-creation step, where the user enters address, postal code, city and
 * country into the shared CreateAccountViewModel. The text fields bind to view model properties by
 * expression, and the country picker writes its value through a callback. Elements start at scale
 * 0 and are animated in one after another. On leaving, the page animates out, and after a delay it
 * resets the animated elements so the next entry starts hidden again.
 */
using System.Threading.Tasks;
using LannoTix.Helpers;
using LannoTix.Models.Enums;
using LannoTix.ViewModels.Account;
using LannoTix.Views.UserControls;
using LannoTix.Views.Utils;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountStep3 : CreateAccountPopupStep
    {
        private readonly Label _message;
        private readonly Form _form;

        public CreateAccountStep3(CreateAccountSteps popupPage, CreateAccountViewModel vm) : base(popupPage, vm, 3)
        {
            Header = ImageHeader("map-circle.png");
            var labelColor = Theme.FormTextColor;

            _form = new Form(rowCount: 3) { LabelColor = labelColor};
            _form.AddLine<CreateAccountViewModel>(0, "Adresse", x => x.Address);
            _form.AddLine<CreateAccountViewModel>(1, "Code postal", x => x.Zipstr, keyboard: Keyboard.Numeric);
            _form.AddLine<CreateAccountViewModel>(2, "Ville", x => x.City);
            // Unlike the text lines, the country is not bound: the callback pushes each selected
            // value into vm.CountryEnum. The picker starts on France and uses
            // Dictionaries.CountryToString for its display text.
            _form.AddPickerLine<CountryEnum>(3, "Pays",
                x =>
                {
                    vm.CountryEnum = x;
                },
                Dictionaries.CountryToString,
                CountryEnum.France);
            // The form starts at scale 0 so that AnimateIn can grow it into view.
            _form.Scale = 0;

            _message = MessageLabel("Saisissez votre adresse pour localiser votre cabinet sur une carte.");

            var div = new StackLayout{ Spacing = 14, Padding = new Thickness(24, 0, 24, 24),  Children = { _message, _form,
                new ValidationLabel<CreateAccountViewModel>("Veuillez saisir votre code postal.", x => x.IsZipcodeValid){ TextColor = Theme.FormTextColor, FontSize = 14},
                new ValidationLabel<CreateAccountViewModel>("Veuillez renseigner votre ville.", x => x.IsCityValid){ TextColor = Theme.FormTextColor, FontSize = 14},
                MainButton,
                BackButton
            } };
            View = new StackLayout{ Children = {Header, div}};
        }
        
        public override async Task CreateAccountAndAnimateInAsync()
        {
            await AnimateHeader();

            await AnimateIn(_message);
            await AnimateIn(_form);
            await AnimateIn(MainButton);
            await AnimateIn(BackButton);
        }

        public override Task AnimateOutAsync()
        {
            SetScales();
            return base.AnimateOutAsync();
        }

        /// <summary>
        /// AnimateOutAsync does not await this method, so the 300 ms wait runs alongside the base
        /// out-animation. The resets land afterward and leave the page hidden for the next
        /// AnimateIn pass.
        /// </summary>
        private async void SetScales()
        {
            await Task.Delay(300);
            Header.Opacity = 0;
            _message.Scale = 0;
            _form.Scale = 0;
            MainButton.Scale = 0;
            BackButton.Scale = 0;
        }
    }
}
