/*
 * Drives a contact page that shows one of three panels at a time: the form, a sending panel and a
 * result panel. SetType must run before any button handler, because it creates the view model they
 * all use. Sending first validates the form. It then runs the request alongside an intro
 * animation, switches to the result panel, sets its texts and scales in the follow-up buttons.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Api;
using LannoTix.ViewModels;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.VMBase;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    public partial class ContactView : IContactPage
    {
        /// <summary>
        /// Horizontal offset for the sending pictogram: it enters from -150 and, on success, leaves
        /// toward +150.
        /// </summary>
        private const int SendingTranslationX = 150;
        private ContactViewModel _contactVm;

        public ContactView()
        {
            InitializeComponent();
        }

        public void SetType(ContactType type)
        {
            // The view model is created here rather than in the constructor, so the validate and
            // send handlers hit a null field if SetType was never called.
            _contactVm = new ContactViewModel(type);
            BindingContext = _contactVm;

            string title;

            switch (type)
            {
                case ContactType.Bug:
                    title = "Un bug?";
                    break;
                case ContactType.Idea:
                    title = "Une idée?";
                    break;
                default:
                    title = "Contact";
                    break;
            }

            Title = title;
            TitleLabel.Text = title;
        }

        private async void CloseButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void EditFormButton_OnClicked(object sender, EventArgs e)
        {
            ShowVisualElement(ContactForms);
        }

        private async void SendButton_OnClicked(object sender, EventArgs e)
        {
            // A form that fails validation sends the user back to the form panel, and nothing is
            // sent.
            if (!_contactVm.ValidateForm())
            {
                ShowVisualElement(ContactForms);
                return;
            }

            if (await SendContactAndAnimateIn())
            {
                await AnimateSendingPictoWhenSuccess();

                ResultLabel.Text = "Envoi réussi!";
                SubResultLabel.Text = "Merci de votre participation.";

                await AnimateButtonsWhenSuccess();
            }
            else
            {
                await AnimateSendingPictoWhenError();

                ResultLabel.Text = "L'envoi n'a malheureusement pas pu aboutir.";
                SubResultLabel.Text = string.Empty;

                await AnimateButtonsWhenError();
            }
        }

        private async Task<bool> SendContactAndAnimateIn()
        {
            // The request starts before any animation, so the network call and the visuals run
            // side by side.
            var sendMessageTask = _contactVm.SendMessage();

            SendingPicto.TranslationX = -SendingTranslationX;
            SendingPicto.Opacity = 0;

            ShowVisualElement(SendingView);

            // The delay is part of WhenAll, so the sending panel stays up for at least 1.5 s even
            // when the reply is faster; the wait is the longer of the request and the delay.
            var delayTask = Task.Delay(1500);
            var fadeTask = SendingPicto.FadeTo(1, 250);
            var slideTask = SendingPicto.TranslateTo(0, 0, 250, Easing.SinIn);

            await Task.WhenAll(sendMessageTask, fadeTask, slideTask, delayTask);

            // Result is read only after WhenAll has completed the task, so it does not block here.
            return sendMessageTask.Result;
        }

        private async Task AnimateButtonsWhenError()
        {
            // I am using direct settings on "Scale" because everything happens in less than 100ms if I use "ScaleTo" methods.
            RetryButton.Scale = 0;
            EditButton.Scale = 0;
            CloseButton.Scale = 0;
            
            // I am using IsVisible rather that opacity because the id could cause focus on the hidden buttons.
            RetryButton.IsVisible = true;
            EditButton.IsVisible = true;
            CloseButton.IsVisible = true;

            await AnimateIn(RetryButton);
            await AnimateIn(EditButton);
            await AnimateIn(CloseButton);
        }

        private async Task AnimateButtonsWhenSuccess()
        {
            // All three buttons become visible at scale 0, but only Close is scaled in, so Retry
            // and Edit stay at zero size after a success.
            RetryButton.Scale = 0;
            EditButton.Scale = 0;
            CloseButton.Scale = 0;

            RetryButton.IsVisible = true;
            EditButton.IsVisible = true;
            CloseButton.IsVisible = true;

            await AnimateIn(CloseButton);
        }

        /// <summary>
        /// Integer arithmetic: an AnimationSpeed of 300 would give 200 ms, with any remainder
        /// truncated.
        /// </summary>
        protected readonly int TransitionDelay = 2 * App.AnimationSpeed / 3; 

        /// <summary>
        /// ScaleTo is not awaited, so this returns once scaling starts; consecutive calls start
        /// their buttons TransitionDelay apart, and the animations overlap.
        /// </summary>
        protected async Task AnimateIn(VisualElement elem)
        {
            await Task.Delay(TransitionDelay);
            elem.ScaleTo(1, (uint) App.AnimationSpeed, Easing.SinIn);
        }

        private async Task AnimateSendingPictoWhenError()
        {
            // The shake finishes before the panel switch, but the icon fade is not awaited, so the
            // labels are set while it runs.
            await AnimationHelper.Shake(SendingPicto, 40, 250);
            SuccessIcon.Opacity = 0;
            InfoIcon.Opacity = 0;
            ShowVisualElement(ResultView);
            InfoIcon.FadeTo(1, 250);
        }

        private async Task AnimateSendingPictoWhenSuccess()
        {
            // The fade is not awaited and lasts as long as the slide, so both run together.
            SendingPicto.FadeTo(0, 250);
            await SendingPicto.TranslateTo(SendingTranslationX, 0, 250, Easing.SinIn);
            
            // Both icons are reset to transparent, so only the chosen one fades in.
            SuccessIcon.Opacity = 0;
            InfoIcon.Opacity = 0;
            ShowVisualElement(ResultView);
            SuccessIcon.FadeTo(1, 250);
        }

        /// <summary>
        /// Passing one of the three panels leaves exactly that one visible.
        /// </summary>
        private void ShowVisualElement(VisualElement viewToShow)
        {
            this.ContactForms.IsVisible = false;
            this.ResultView.IsVisible = false;
            this.SendingView.IsVisible = false;

            viewToShow.IsVisible = true;
        }
    }
}
