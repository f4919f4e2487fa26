/*
 * Shows the second account-creation step, where the user enters e-mail, user name and password in
 * a form bound to CreateAccountViewModel. The base constructor gets page 2, so Continue validates
 * page 2 and the back button returns to the first step instead of closing. On entry the header,
 * messages, form and buttons animate in one by one. On leaving they are reset to hidden after a
 * short delay, so the step can animate again when revisited.
 */
using System.Threading.Tasks;
using LannoTix.ViewModels.Account;
using LannoTix.Views.Utils;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountStep2 : CreateAccountPopupStep
    {
        private readonly Label _message;
        private readonly Form _form;
        private readonly Label _mailMessage;

        public CreateAccountStep2(CreateAccountSteps popupPage, CreateAccountViewModel createAccountViewModel) : base(popupPage, createAccountViewModel, 2)
        {
            Color formTextColor = Theme.FormTextColor;
            Header = ImageHeader("User-circle.png");
            _form = new Form(3) { LabelColor = formTextColor };
            // The e-mail row gets a placeholder and the e-mail keyboard.
            _form.AddLine<CreateAccountViewModel>(0, "E-mail", x => x.Email, "nom@exemple.com", Keyboard.Email);
            _form.AddLine<CreateAccountViewModel>(1, "Identifiant", x => x.UserName);
            // Row 2 is built from a separate label and password entry, both placed in row 2,
            // instead of one AddLine call.
            _form.AddLabel(2, "Mot de passe");
            _form.AddPasswordEntry<CreateAccountViewModel>(2, x => x.Password);
            _form.Scale = 0;

            _message = MessageLabel("Saisissez les identifiants de votre compte.");
            _mailMessage = MessageLabel("Nous utilisons votre e-mail pour vous envoyer les messages de vos patients, les nouveautés et les factures.");

            var content = new StackLayout
            {
                Spacing = 14,
                Padding = new Thickness(24, 0, 24, 24),
                Children =
                {
                    _message,
                    _form,
                    _mailMessage,
                    new ValidationLabel<CreateAccountViewModel>("Adresse e-mail invalide.", vm => vm.IsEmailValid)
                    {
                        TextColor = formTextColor,
                        FontSize = 14
                    },
                    new ValidationLabel<CreateAccountViewModel>(vm => vm.UserNameErrorMessage, vm => vm.IsUserNameValid)
                    {
                        TextColor = formTextColor,
                        FontSize = 14
                    },
                    new ValidationLabel<CreateAccountViewModel>("Le mot de passe doit faire au moins 6 caractères.", vm => vm.IsPasswordValid)
                    {
                        TextColor = formTextColor,
                        FontSize = 14
                    },
                    MainButton,
                    BackButton
                }
            };
            View = new StackLayout { Children = { Header, content } };
        }

        /// <summary>
        /// After the header slides in, each element starts TransitionDelay after the previous one,
        /// with the e-mail explanation placed between the form and the buttons.
        /// </summary>
        public override async Task CreateAccountAndAnimateInAsync()
        {
            await AnimateHeader();
            await AnimateIn(_message);
            await AnimateIn(_form);
            await AnimateIn(_mailMessage);
            await AnimateIn(MainButton);
            await AnimateIn(BackButton);
        }

        public override Task AnimateOutAsync()
        {
            SetScales();
            return base.AnimateOutAsync();
        }

        /// <summary>
        /// Returns the header to opacity zero and every other animated element to scale zero,
        /// matching the values they were created with.
        /// </summary>
        private async void SetScales()
        {
            // On attend un peu pour que la fenêtre soit finie de s'ouvrir
            // Sinon l'animation de la fenêtre empêche l'immédiateté de certains setScale
            await Task.Delay(300);
            Header.Opacity = 0;
            _message.Scale = 0;
            _form.Scale = 0;
            _mailMessage.Scale = 0;
            MainButton.Scale = 0;
            BackButton.Scale = 0;
        }
    }
}
