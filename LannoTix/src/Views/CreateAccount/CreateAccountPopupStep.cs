/*
 * Builds the shared look and navigation of the account-creation popup steps. The factory methods
 * create labels, buttons and an image header that start hidden, with Scale or Opacity at zero.
 * AnimateHeader and AnimateIn then bring them in, so a subclass must set Header and create its
 * controls before calling them. The step constructor wires the two buttons to the popup page, and
 * each button finishes its press animation before navigating.
 */
using System.Threading.Tasks;
using LannoTix.Extensions;
using LannoTix.ViewModels.Account;
using LannoTix.Views.Utils;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountPopupStep : PopupStep
    {
        protected readonly ButtonAnimated BackButton;
        protected readonly ButtonAnimated MainButton;
        protected Grid Header;
        /// <summary>
        /// Multiplying before the integer division keeps precision: AnimationSpeed 300 gives 600 /
        /// 3 = 200 ms, and 250 gives 500 / 3 = 166 ms.
        /// </summary>
        protected readonly int TransitionDelay = 2 * App.AnimationSpeed / 3;

        /// <summary>
        /// Leaves MainButton, BackButton and Header unset; CreateAccountResult uses this
        /// constructor and builds its own buttons.
        /// </summary>
        public CreateAccountPopupStep()
        {
        }

        /// <summary>
        /// page is the 1-based step number; it is passed to IsStepValid and decides what the back
        /// button does.
        /// </summary>
        public CreateAccountPopupStep(CreateAccountSteps popupPage, CreateAccountViewModel createAccountViewModel, int page)
        {
            this.MainButton = ActionButton("Continuer");
            this.MainButton.Clicked += async (object sender, System.EventArgs args) =>
            {
                await this.MainButton.AnimateButton();
                // Moves forward only when the view model accepts this page; otherwise the step
                // stays on screen.
                if (createAccountViewModel.IsStepValid(page))
                    popupPage.NavigateToNext();
            };

            // On the first page the secondary button cancels the whole modal; on later pages it
            // goes back one step.
            this.BackButton = ActionButtonSecondary(page == 1 ? "Annuler" : "Retour");
            this.BackButton.Clicked += async (object sender, System.EventArgs args) =>
            {
                await this.BackButton.AnimateButton();
                if (page == 1)
                    await popupPage.Navigation.PopModalAsync();
                else
                    popupPage.NavigateToPrevious();
            };
        }

        protected static Label MessageLabel(string text, bool prepareForFadeIn = false)
        {
            Label message = new Label()
            {
                Text = text,
                TextColor = Theme.FormTextColor,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // A fade-in label starts transparent at full size, and any other label starts at scale
            // zero. AnimateIn only scales, so a label made with prepareForFadeIn needs its own
            // opacity animation.
            if (prepareForFadeIn)
                message.Opacity = 0;
            else
                message.Scale = 0;
            return message;
        }
        
        protected static ButtonAnimated ActionButton(string text)
        {
            return new ButtonAnimated
            {
                Text = text,
                BorderColor = Theme.LoginButtonBackground,
                TextColor = Theme.LoginButtonBackground,
                BackgroundColor = Theme.ThemeColor,
                Scale = 0
            };
        }

        protected static ButtonAnimated ActionButtonSecondary(string text)
        {
            return new ButtonAnimated
            {
                Text = text,
                BorderColor = Theme.LoginTextColor,
                TextColor = Theme.LoginButtonColor,
                BackgroundColor = Theme.LoginButtonBackground,
                Scale = 0
            };
        }

        protected static Grid ImageHeader(string filename)
        {
            Grid header = new Grid { Opacity = 0 };
            BoxView background = new BoxView
            {
                BackgroundColor = Theme.ThemeColor,
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Start
            };
            // The coloured band and the image row share the grid's single cell, so the image is
            // drawn over the band.
            header.Children.Add(background);
            StackLayout content = new StackLayout
            {
                Padding = new Thickness(0, 22, 0, 20),
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new ContentView
                    {
                        Padding = new Thickness(0, 10, 0, 0),
                        Content = new Image
                        {
                            Source = LocalImageSource.FromFile(filename),
                            WidthRequest = 96,
                            HeightRequest = 96,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFit
                        }
                    }
                }
            };
            // Phones get an 80-high band and tighter padding instead of the 100-high default.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                background.HeightRequest = 80;
                content.Padding = new Thickness(0, 2, 0, 10);
            }
            header.Children.Add(content);
            return header;
        }

        protected async Task AnimateHeader()
        {
            // Moves the still-transparent header up by its own height in 50 ms. Making it opaque
            // next shows nothing until it slides back to 0.
            await Header.TranslateTo(0, -Header.Height, 50, Easing.SinIn);
            Header.Opacity = 1;
            await Header.TranslateTo(0, 0, (uint)App.AnimationSpeed, Easing.SinIn);
        }

        protected async Task AnimateIn(VisualElement elem)
        {
            await Task.Delay(TransitionDelay);
            // ScaleTo is not awaited, so the returned task ends after the delay, not after the
            // scaling. Awaiting several AnimateIn calls in a row therefore starts each element
            // TransitionDelay after the previous one, while their scale animations overlap.
            elem.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
        }
    }
}
