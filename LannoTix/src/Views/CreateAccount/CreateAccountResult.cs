/*
 * Runs the final account-creation step. It asks the view model to create the account, fades out a
 * busy indicator, and then reveals either a success panel or an error panel listing the returned
 * errors. All three panels sit in one grid cell, and IsVisible and Opacity are switched together
 * to show one of them. The controls animated after the result are kept in static fields assigned
 * by the panel builders, so each new instance repoints them to its own controls. Leaving the step
 * schedules a delayed reset of the error side back to the busy state.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Converters;
using LannoTix.ViewModels.Account;
using LannoTix.Views.Utils;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountResult : CreateAccountPopupStep
    {
        private readonly CreateAccountViewModel _vm;

        private readonly View _wipPanel;
        private readonly View _succeedPanel;
        private readonly View _errorPanel;

        /// <summary>
        /// Static and shared by all instances; SucceedPanel reassigns these on every construction.
        /// </summary>
        private static ButtonAnimated _succeedCloseButton;
        private static View _succeedMessage;
        private static Label _succeedMessage1;
        private static Label _succeedMessage2;

        /// <summary>
        /// Static and shared by all instances; ErrorPanel reassigns these on every construction.
        /// </summary>
        private static ButtonAnimated _errorModifyButton;
        private static View _errorMessage;
        private static StackLayout _errorStack;
        private static ButtonAnimated _retryButton;
        /// <summary>
        /// Used by ShowPanel for both fading in and fading out.
        /// </summary>
        private const int FadingDuration = 200; // en milliseconds


        /// <summary>
        /// No base arguments are passed, so the parameterless base constructor runs and MainButton,
        /// BackButton and Header stay unset.
        /// </summary>
        public CreateAccountResult(ActionPopupStepByStep actionPopupPage, CreateAccountViewModel vm)
        {
            _vm = vm;
            // The indicator starts visible and running, so it shows while CreateAccount is
            // pending.
            _wipPanel = new ActivityIndicator { IsRunning = true };
            _succeedPanel = SucceedPanel(actionPopupPage);
            _errorPanel = ErrorPanel(actionPopupPage);

            // All three panels overlap in the grid's one cell; the two result panels start hidden
            // and transparent.
            View = new Grid
            {
                Padding = new Thickness(24, 80, 24, 24),
                Children =
                {
                    _wipPanel,
                    _succeedPanel,
                    _errorPanel
                }
            };
        }

        private static View ErrorPanel(ActionPopupStepByStep actionPopupPage)
        {
            _errorModifyButton = ActionButton("Modifier");
            _errorModifyButton.Clicked += async (object sender, EventArgs args) =>
            {
                await _errorModifyButton.AnimateButton();
                // Goes back to the first step, index 0, where the entered values can be changed.
                actionPopupPage.NavigateToStep(0);
            };

            _retryButton = ActionButtonSecondary("Réessayer");
            _retryButton.Clicked += async (object sender, EventArgs args) =>
            {
                await _retryButton.AnimateButton();
                actionPopupPage.ReloadStep();
            };
            // Because of InverseBoolConverter, the retry button is visible only while the bound
            // HasInternet value is false.
            _retryButton.SetBinding(VisualElement.IsVisibleProperty, "HasInternet", converter: new InverseBoolConverter());

            _errorMessage = new StackLayout
            {
                Scale = 0,
                Opacity = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Image
                    {
                        Source = LocalImageSource.FromFile("exclamation-circle.png"),
                        Aspect = Aspect.AspectFit
                    },
                    new Label
                    {
                        Text = "Votre compte n'a pu être créé pour les raisons suivantes :",
                        FontSize = 20,
                        TextColor = Theme.InfoColor,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                }
            };

            // Refilled with one label per creation error on every failed attempt.
            _errorStack = new StackLayout
            {
                Spacing = 14,
                Scale = 0
            };

            // Starts hidden and transparent; the failure branch sets both before animating the
            // children.
            return new StackLayout
            {
                Spacing = 14,
                Padding = new Thickness(24, 0, 24, 24),
                IsVisible = false,
                Opacity = 0,
                Children =
                {
                    _errorMessage,
                    _errorStack,
                    _errorModifyButton,
                    _retryButton
                }
            };
        }

        private static View SucceedPanel(ActionPopupStepByStep actionPopupPage)
        {
            _succeedCloseButton = ActionButton("Fermer");
            _succeedCloseButton.Clicked += async (object sender, EventArgs args) =>
            {
                await _succeedCloseButton.AnimateButton();
                // Closing dismisses the whole modal, not just this step.
                await actionPopupPage.Navigation.PopModalAsync();
            };

            _succeedMessage = new StackLayout
            {
                Scale = 0,
                Opacity = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Image
                    {
                        Source = LocalImageSource.FromFile("checked.png"),
                        Aspect = Aspect.AspectFit
                    },
                    new Label
                    {
                        Text = "Compte créé",
                        FontSize = 24,
                        TextColor = Theme.SucceedColor,
                        VerticalTextAlignment = TextAlignment.Center
                    }
                }
            };

            _succeedMessage1 = MessageLabel("Vous allez recevoir un mail de confirmation. Confirmez votre email pour utiliser l'application mobile et la plateforme. Vous pourrez synchroniser votre agenda, vos fiches patients et vos rendez-vous avec la plateforme agenda-praticien.example.");
            _succeedMessage2 = MessageLabel("Pour gérer vos patients et vos rendez-vous, connectez-vous à la plateforme agenda-praticien.example. Ces fonctionnalités seront bientôt disponibles depuis votre application mobile.");

            return new StackLayout
            {
                Spacing = 14,
                IsVisible = false,
                Opacity = 0,
                Children =
                {
                    _succeedMessage,
                    _succeedMessage1,
                    _succeedMessage2,
                    _succeedCloseButton
                }
            };
        }

        /// <summary>
        /// The order matters: creation is awaited first, the busy indicator fades out next, and
        /// only then is a panel chosen from the result.
        /// </summary>
        public override async Task CreateAccountAndAnimateInAsync()
        {
            ITracker tracker = MobileUnity.Resolve<ITracker>();
            tracker.Send("App", "Create Account",
                               "Create account End");
            bool success = await _vm.CreateAccount();
            await ShowPanel(_wipPanel, false);
            if (success)
            {
                tracker.Send("App", "Create Account",
                               "Create account ok");
                _succeedPanel.Opacity = 1;
                _succeedPanel.IsVisible = true;
                // ScaleTo is not awaited, so scaling and fading run together and the code waits
                // only for the fade.
                _succeedMessage.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
                await _succeedMessage.FadeTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
                await Task.Delay(TransitionDelay);
                // Not awaited, so both messages wait out their TransitionDelay at the same time
                // and grow together; the close button follows one delay later.
                AnimateIn(_succeedMessage1);
                await AnimateIn(_succeedMessage2);
                await AnimateIn(_succeedCloseButton);
            }
            else
            {
                tracker.Send("App", "Create Account",
                               "Create account nok");
                // Clearing first stops errors from an earlier attempt from piling up. A null
                // CreationErrors leaves the stack empty.
                _errorStack.Children.Clear();
                if (_vm.CreationErrors != null)
                {
                    foreach (string error in _vm.CreationErrors)
                    {
                        _errorStack.Children.Add(new Label
                        {
                            Text = error
                        });
                    }
                }
                _errorPanel.Opacity = 1;
                _errorPanel.IsVisible = true;
                // If the animation throws, the header message is put straight into its final scale
                // and opacity, so the error list and buttons still appear.
                try
                {
                    _errorMessage.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
                    await _errorMessage.FadeTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
                }
                catch (Exception)
                {
                    _errorMessage.Scale = 1;
                    _errorMessage.Opacity = 1;
                }
                await AnimateIn(_errorStack);
                await AnimateIn(_errorModifyButton);
                await AnimateIn(_retryButton);
            }
        }

        /// <summary>
        /// SetScales is async void and not awaited. The base animation starts at once, and the
        /// reset lands about 300 ms later.
        /// </summary>
        public override Task AnimateOutAsync()
        {
            SetScales();
            return base.AnimateOutAsync();
        }

        /// <summary>
        /// Shows the busy indicator again and hides the error panel with its children at scale
        /// zero, so a later run starts like a fresh instance.
        /// </summary>
        private async void SetScales()
        {
            // On attend un peu pour que la fenêtre soit finie de s'ouvrir
            // Sinon l'animation de la fenêtre empêche l'immédiateté de certains setScale
            await Task.Delay(300);

            _wipPanel.IsVisible = true;
            _wipPanel.Opacity = 1;
            _errorPanel.Opacity = 0;
            _errorPanel.IsVisible = false;
            _errorMessage.Scale = 0;
            _errorMessage.Opacity = 0;
            _errorStack.Scale = 0;
            _errorModifyButton.Scale = 0;
            _retryButton.Scale = 0;
        }

        /// <summary>
        /// Showing sets IsVisible before fading so the fade can be seen. Hiding fades out first and
        /// sets IsVisible false afterwards; for example, the busy indicator takes FadingDuration,
        /// 200 ms, to disappear.
        /// </summary>
        private static async Task ShowPanel(VisualElement panel, bool show)
        {
            if (show)
            {
                panel.IsVisible = true;
                await panel.FadeTo(1, FadingDuration, Easing.CubicOut);
            }
            else
            {
                await panel.FadeTo(0, FadingDuration, Easing.CubicOut);
                panel.IsVisible = false;
            }
        }
    }
}
