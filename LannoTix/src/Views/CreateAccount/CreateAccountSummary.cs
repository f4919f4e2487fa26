/*
 * Shows a read-only recap of the values entered in earlier steps before the account is created. A
 * two-column grid holds one row per field, with labels bound by property name to the shared view
 * model, plus a link back to step 0. The main and back buttons play their press animation before
 * moving forward or back. The entry and exit animations follow the same scale-from-zero pattern as
 * the other steps.
 */
using System.Threading.Tasks;
using Mobile.Forms.Core.Converters;
using LannoTix.Extensions;
using LannoTix.ViewModels.Account;
using LannoTix.Views.UserControls;
using LannoTix.Views.Utils;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountSummary : CreateAccountPopupStep
    {
        private readonly CreateAccountViewModel _vm;
        private View _summaryFrame;
        private Label _topMessage;
        private ButtonAnimated _mainButton;
        private ButtonAnimated _backButton;
        private readonly View _summaryPanel;

        /// <summary>
        /// This constructor passes no arguments to a base constructor, so the summary builds its
        /// own main and back buttons. The view model becomes the binding context so that the
        /// string-path bindings in the grid resolve against it.
        /// </summary>
        public CreateAccountSummary(ActionPopupStepByStep actionPopupPage, CreateAccountViewModel vm)
        {
            _vm = vm;
            BindingContext = vm;
            Header = ImageHeader("summary-circle.png");
            _summaryPanel = SummaryPanel(actionPopupPage);
            View = new StackLayout { Children = { Header, _summaryPanel } };
        }

        private View SummaryPanel(ActionPopupStepByStep actionPopupPage)
        {
            _mainButton = ActionButton("Creer mon compte");
            // The press animation is awaited first, so it finishes before the next step takes
            // over.
            _mainButton.Clicked += async (sender, args) =>
            {
                await _mainButton.AnimateButton();
                actionPopupPage.NavigateToNext();
            };

            _backButton = ActionButtonSecondary("Retour");
            _backButton.Clicked += async (sender, args) =>
            {
                await _backButton.AnimateButton();
                actionPopupPage.NavigateToPrevious();
            };

            _topMessage = MessageLabel("Vous êtes sur le point de créer un compte en tant que masseur-kinésithérapeute. Vérifiez vos informations avant la création de votre compte.");

            return new StackLayout { Spacing = 14, Padding = new Thickness(24, 0, 24, 24), Children = { _topMessage, SummaryGrid(actionPopupPage), _mainButton } };
        }

        private View SummaryGrid(ActionPopupStepByStep actionPopupPage)
        {
            var grid = new Grid();
            grid.AddColumn();
            grid.AddColumn(width: 1, unit: GridUnitType.Star);
            // Twelve auto-height rows are reserved. The calls below fill rows 0 to 9: nine field
            // rows, then the Modifier link in row 9.
            grid.AddRows(12, GridUnitType.Auto);

            // Each call post-increments i, so the order of these calls sets the order of the rows.
            int i = 0;
            AddSummaryLine(grid, i++, "Nom :", nameof(CreateAccountViewModel.LastName));
            AddSummaryLine(grid, i++, "Prénom :", nameof(CreateAccountViewModel.FirstName));
            AddSummaryLine(grid, i++, "Téléphone :", nameof(CreateAccountViewModel.PhoneNumber), true);
            AddSummaryLine(grid, i++, "Identifiant :", nameof(CreateAccountViewModel.UserName));
            AddSummaryLine(grid, i++, "Email :", nameof(CreateAccountViewModel.Email));
            AddSummaryLine(grid, i++, "Adresse :", nameof(CreateAccountViewModel.Address));
            AddSummaryLine(grid, i++, "Code postal :", nameof(CreateAccountViewModel.Zipcode));
            AddSummaryLine(grid, i++, "Ville :", nameof(CreateAccountViewModel.City));
            AddSummaryLine(grid, i++, "Pays :", nameof(CreateAccountViewModel.Country));

            AddGoToStepLine(grid, i++, "Modifier", 0, actionPopupPage);

            
            _summaryFrame = new Frame { BackgroundColor = Color.White, Content = grid, HasShadow = false, Scale = 0};
            return _summaryFrame;
        }

        /// <summary>
        /// Puts the caption in column 0 and a value label bound to propertyName in column 1 of row
        /// top. With handleVisibility set, both labels also bind IsVisible to the same property
        /// through EmptyStringToCollapseConverter. A row such as the phone number then disappears
        /// when its value is empty, instead of showing a bare caption.
        /// </summary>
        private void AddSummaryLine(Grid grid, int top, string text, string propertyName, bool handleVisibility = false)
        {
            var label = new Label{Text = text, TextColor = Theme.FormTextColor};
            grid.Children.Add(label, 0, top);
            var valueLabel = new Label();
            valueLabel.SetBinding(Label.TextProperty, propertyName);
            grid.Children.Add(valueLabel, 1, top);

            if (!handleVisibility)
                return;

            label.SetBinding(IsVisibleProperty, propertyName, converter: new EmptyStringToCollapseConverter());
            valueLabel.SetBinding(IsVisibleProperty, propertyName, converter: new EmptyStringToCollapseConverter());
        }

        private void AddGoToStepLine(Grid grid, int top, string text, int step, ActionPopupStepByStep actionPopupPage)
        {
            var button = new Button {BackgroundColor = Color.Transparent, TextColor = Theme.LinkColor, Text = text};
            button.Clicked += (sender, args) =>
            {
                actionPopupPage.NavigateToStep(step);
            };
            // The right bound 2 is exclusive, so the link spans columns 0 and 1 on row top and
            // stretches across the grid.
            grid.Children.Add(button, 0, 2, top, top + 1);
        }
        
        public override async Task CreateAccountAndAnimateInAsync()
        {
            await AnimateHeader();
            await AnimateIn(_topMessage);
            await AnimateIn(_summaryFrame);
            await AnimateIn(_mainButton);
            await AnimateIn(_backButton);
        }

        public override Task AnimateOutAsync()
        {
            SetScales();
            return base.AnimateOutAsync();
        }

        /// <summary>
        /// AnimateOutAsync does not await this method. After 300 ms it hides the header and shrinks
        /// the animated elements back to scale 0, the state CreateAccountAndAnimateInAsync starts
        /// from.
        /// </summary>
        private async void SetScales()
        {
            await Task.Delay(300);
            Header.Opacity = 0;
            _topMessage.Scale = 0;
            _summaryFrame.Scale = 0;
            _mainButton.Scale = 0;
            _backButton.Scale = 0;
        }
    }
}
