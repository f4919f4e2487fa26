/*
 * Shows the first account-creation step, where the user enters last name, first name and phone
 * number in a form bound to CreateAccountViewModel. The base constructor gets page 1, so Continue
 * validates page 1 and the back button cancels the popup. On entry the header, message, form and
 * buttons animate in one after another. On leaving they are reset to hidden after a short delay.
 */
using System.Threading.Tasks;
using LannoTix.ViewModels.Account;
using LannoTix.Views.Utils;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountStep1 : CreateAccountPopupStep
    {
        private readonly Form _form;
        private readonly Label _message;

        public CreateAccountStep1(CreateAccountSteps popupPage, CreateAccountViewModel createAccountViewModel) : base(popupPage, createAccountViewModel, 1)
        {
            Header = ImageHeader("calendar-circle.png");

            Color formTextColor = Theme.FormTextColor;
            _form = new Form(3) { LabelColor = formTextColor };
            // The AddLine calls fill rows 0 to 2, and each binds its entry to a view-model
            // property through the lambda.
            _form.AddLine<CreateAccountViewModel>(0, "Nom", x => x.LastName);
            _form.AddLine<CreateAccountViewModel>(1, "Prénom", x => x.FirstName);
            _form.AddLine<CreateAccountViewModel>(2, "Téléphone", x => x.PhoneNumber, Keyboard.Telephone);
            // Scale zero hides the form until AnimateIn grows it.
            _form.Scale = 0;

            _message = MessageLabel("Pour créer votre compte en tant que masseur-kinésithérapeute, merci de bien vouloir renseigner quelques informations.");

            var content = new StackLayout
            {
                Spacing = 14,
                Padding = new Thickness(24, 0, 24, 24),
                Children =
                {
                    new Label
                    {
                        Text = "Nouveau compte praticien",
                        TextColor = Theme.FormTextColor,
                        FontSize = 24,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    _message,
                    _form,
                    new ValidationLabel<CreateAccountViewModel>("Veuillez saisir votre nom.", vm => vm.IsLastNameValid)
                    {
                        TextColor = Theme.FormTextColor,
                        FontSize = 14
                    },
                    new ValidationLabel<CreateAccountViewModel>("Veuillez saisir votre prénom.", vm => vm.IsFirstNameValid)
                    {
                        TextColor = Theme.FormTextColor,
                        FontSize = 14
                    },
                    MainButton,
                    BackButton
                }
            };

            View = new StackLayout { Children = { Header, content } };
        }

        /// <summary>
        /// Each awaited AnimateIn starts TransitionDelay after the previous element, so the items
        /// appear one by one once the header has slid in.
        /// </summary>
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
        /// Returns every animated element to its hidden start value. Header goes back to opacity
        /// zero because AnimateHeader expects a transparent header.
        /// </summary>
        private async void SetScales()
        {
            // On attend un peu pour que la fenêtre soit finie de s'ouvrir
            // Sinon l'animation de la fenêtre empêche l'immédiateté de certains setScale
            await Task.Delay(300);
            Header.Opacity = 0;
            _message.Scale = 0;
            _form.Scale = 0;
            MainButton.Scale = 0;
            BackButton.Scale = 0;
        }
    }
}
