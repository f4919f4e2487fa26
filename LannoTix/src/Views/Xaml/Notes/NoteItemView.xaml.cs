/*
 * Shows one note in a Frame: its message, status icons and an expand/collapse toggle, all read
 * from a NoteItemViewModel taken from the binding context. When the binding context changes, the
 * view moves its PropertyChanged subscription to the new view model and redraws. Later changes to
 * IsExpanded or Message redraw the text. Taps animate the tapped element, then raise EditClicked,
 * DeleteClicked or ToggleClicked with the current view model, leaving the actual work to
 * subscribers.
 */
using System;
using System.ComponentModel;
using LannoTix.Helpers;
using LannoTix.ViewModels.Notes;
using Mobile.Core.Extensions;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Extensions;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Notes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteItemView : Frame
    {
        
        public event EventHandler<NoteItemViewModel> EditClicked;
        public event EventHandler<NoteItemViewModel> DeleteClicked;
        public event EventHandler<NoteItemViewModel> ToggleClicked;

        /// <summary>
        /// The view model currently subscribed to, kept so its handler can be detached when the
        /// binding context is replaced; null until the first NoteItemViewModel arrives.
        /// </summary>
        private NoteItemViewModel _vm;

        public NoteItemView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

            // A binding context of any other type is ignored, so the previous view model and its
            // subscription stay in place.
            if(this.BindingContext is NoteItemViewModel item)
            {
                TitleLabel.TextColor = item.IsAppointment ? Views.UserControls.Theme.SecondaryText : MaterialHelper.EnumToColor(Mobile.Core.Views.Materials.MaterialColorEnum.Grey700);
                this.SetText(item);

                // Detaching first stops a reused view from being redrawn by a note it no longer
                // shows.
                if(_vm != null) 
                {
                    _vm.PropertyChanged -= ViewModelOnPropertyChanged;
                }

                _vm = item;
                item.PropertyChanged += ViewModelOnPropertyChanged;
            }
		}

        private void SetText(NoteItemViewModel vm)
        {
            // The preview is computed first because isTruncated decides whether the toggle panel
            // appears at all; untruncated messages are shown whole.
            var s = vm.Message.Insight(400, out var isTruncated, 8, " [...]");

            SetIcons(vm);
            if (isTruncated)
            {
                TogglePanel.IsVisible = true;

                if (vm.IsExpanded)
                {
                    ToggleText.Text = "Réduire";
                    ToggleIcon.Icon = AwesomeCharV5.MinusCircle;
                    MessageLabel.Text = vm.Message;
                }
                else
                {
                    ToggleText.Text = "Voir la suite";
                    ToggleIcon.Icon = AwesomeCharV5.PlusCircle;

                    MessageLabel.Text = s;
                }
            }
            else
            {
                TogglePanel.IsVisible = false;
                MessageLabel.Text = vm.Message;
            }
        }

        private void SetIcons(NoteItemViewModel vm)
		{
            // Glyphs are appended in a fixed order: agenda, home, then those produced from
            // vm.Icons.
            var t = string.Empty;
            if (vm.IsVisibleInAgenda)
            {
                t += Mobile.Core.Views.AwesomeV5.AwesomeV5.Icons[AwesomeCharV5.Calendar];
            }

            if (vm.IsVisibleHome)
            {
                t += Mobile.Core.Views.AwesomeV5.AwesomeV5.Icons[AwesomeCharV5.Home];
            }

            t += IconsHelper.IntToIcon(vm.Icons);
            this.Icons.Text = t;

        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(NoteItemViewModel.IsExpanded) ||
               e.PropertyName == nameof(NoteItemViewModel.Message))
            {
                this.SetText(_vm);
            }

        }

        private async void ToggleText_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // If the view model raises PropertyChanged for IsExpanded, ViewModelOnPropertyChanged
            // redraws the text before ToggleClicked is raised.
            _vm.IsExpanded = !_vm.IsExpanded;
            // The tapped element, not this view, is passed as the sender.
            ToggleClicked?.Invoke(sender, _vm);
        }

        private async void Edit_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            EditClicked?.Invoke(sender, _vm);
        }

        private async void Delete_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            DeleteClicked?.Invoke(sender, _vm);
        }
    }
}
