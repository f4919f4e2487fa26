/*
 * Shows an ordered list of PopupStep objects one at a time inside the popup, in a scroll view
 * whose content is swapped for each step. SetContent builds the layout and shows the first step.
 * The navigation methods move a shared index and pass the chosen step to SetPopupContent.
 * SetPopupContent runs the outgoing step's exit hook, fades out, and swaps the view, title and
 * toolbar button. It then fades back in and runs the incoming step's entry hook. SetContent must
 * run before any navigation, because the other methods use the scroll view it creates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using LannoTix.Views.PagesBase;
using Mobile.Core.Interfaces;
using Mobile.Core.Helpers;

namespace LannoTix.Views.Utils
{
    public class ActionPopupStepByStep : ActionPopupPage
    {
        private bool _disablePageInAnimation;
        private bool _disablePageOutAnimation;
        /// <summary>
        /// Steps in display order; the navigation methods keep _index between 0 and Count - 1 of
        /// this list.
        /// </summary>
        private List<PopupStep> _children;

        private const int FadingDuration = 500;

        private ScrollView _scrollView;
        private int _index;
        /// <summary>
        /// Step currently shown; it is null until the first step is set, so that first step gets no
        /// exit hook and no fade-out.
        /// </summary>
        private PopupStep _currentPopupStep;

        public bool DisablePageInAnimation
        {
            get { return _disablePageInAnimation; }
            set
            {
                if (_disablePageInAnimation == value) return;
                _disablePageInAnimation = value;
                OnPropertyChanged(nameof(DisablePageInAnimation));
            }
        }

        public bool DisablePageOutAnimation
        {
            get { return _disablePageOutAnimation; }
            set
            {
                if (_disablePageOutAnimation == value) return;
                _disablePageOutAnimation = value;
                OnPropertyChanged(nameof(DisablePageOutAnimation));
            }
        }

        public List<PopupStep> Children
        {
            get { return _children; }
            private set
            {
                if (Equals(Children, value)) return;
                _children = value;
                OnPropertyChanged(nameof(Children));
            }
        }

        public ActionPopupStepByStep()
        {
            Children = new List<PopupStep>();
        }

        /// <summary>
        /// Children must hold at least one step here, because First throws on an empty list. The
        /// header is always built but only added when showHeader is true.
        /// </summary>
        protected async void SetContent(bool showHeader = true)
        {
            var header = GetHeader();

            _scrollView = new ScrollView
            {
                Padding = new Thickness(0, 0)
            };
            var content = new StackLayout();
            Content = content;
            if (showHeader)
                content.Children.Add(header);
            content.Children.Add(_scrollView);

            await SetPopupContent(Children.First());
        }

        public async void NavigateToNext()
        {
            // On the last step this does nothing; with three steps, _index 2 returns here.
            if (_index >= Children.Count - 1)
                return;

            // The label uses the index before it advances: leaving step 0 sends "Pup Step 1" and
            // then shows Children[1].
            MobileUnity.Resolve<ITracker>()?.Send("App", "Pup Step " + (_index + 1).ToString());
            await SetPopupContent(Children[++_index]);
        }

        public async void NavigateToStep(int step)
        {
            if (step > Children.Count - 1 || step < 0)
                return;
            await SetPopupContent(Children[step]);
            // The index changes only after the new step has finished showing.
            _index = step;
        }

        public async void ReloadStep()
        {
            await SetPopupContent(Children[_index]);
        }

        public async void NavigateToPrevious()
        {
            if (_index <= 0)
                return;
            // The index is decremented before the lookup, so from _index 1 this shows Children[0].
            await SetPopupContent(Children[--_index]);
        }

        private async Task SetPopupContent(PopupStep popupStep)
        {
            if (_currentPopupStep != null)
                await _currentPopupStep.AnimateOutAsync();
            // Fade-out is skipped if either the popup or the outgoing step disables it.
            if (!DisablePageOutAnimation && _currentPopupStep != null && !_currentPopupStep.DisablePageOutAnimation)
                await _scrollView.FadeTo(0, FadingDuration, Easing.CubicOut);
            _scrollView.ScrollToAsync(0, 0, false);

            _currentPopupStep = popupStep;
            _scrollView.Content = popupStep.View;
            // A null or empty step title falls back to the popup's own title.
            TitleLabel.Text = string.IsNullOrEmpty(popupStep.Title) ? PopupTitle : popupStep.Title;
            if (popupStep.ToolbarAction != null)
                SetActionButton(popupStep.ToolbarAction, 10);
            else
                RemoveActionButton();

            // This check uses the incoming step's flag. When the fade-in is skipped, opacity is
            // set to 1 directly so that a view faded out earlier does not stay invisible.
            if (!DisablePageInAnimation && !_currentPopupStep.DisablePageInAnimation)
                await _scrollView.FadeTo(1, FadingDuration, Easing.CubicOut);
            else
                _scrollView.Opacity = 1;

            await popupStep.CreateAccountAndAnimateInAsync();
        }
    }
}
