/*
 * Runs a modal carousel of slides whose page background shifts between a fixed colour per slide,
 * and closes from the last slide. On appearing, the page turns the switch on and saves the current
 * time to the user settings. Swipes blend the background live, and a selected position animates it
 * to that slide's colour and relabels the button. The button advances one slide, or on the last
 * slide saves the switch as the hide flag and pops the modal.
 */
using System;
using System.Collections.Generic;
using CarouselView.FormsPlugin.Abstractions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models.Local;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentsPresentationView : ContentPage
    {
        /// <summary>
        /// Slide index to colour. Only indexes 0–3 have entries; GetPositionColor returns index 0's
        /// colour for any other index.
        /// </summary>
        private readonly IReadOnlyDictionary<int, Color> _pageColors = new Dictionary<int, Color>
        {
            { 0, Color.FromHex("#2196F3") },
            { 1, Color.FromHex("#9C27B0") },
            { 2, Color.FromHex("#EF6C00") },
            { 3, Color.FromHex("#689F38") }
        };

        public DocumentsPresentationView()
        {
            InitializeComponent();
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Switch.IsToggled = true;

            // The time comes from the resolved date-time service and is saved straight away.
            UserSettings.Current.LastDocumentSliderView = MobileUnity.Resolve<IDateTimeService>().Now;
            UserSettings.Current.Save();
        }
        
        private async void CarouselViewControl_OnPositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            // The label is set before the colour animation is awaited, so it changes at once.
            SetButtonText(e.NewValue);
            await AnimationHelper.ColorTo(this, BackgroundColor,
                GetPositionColor(e.NewValue), 
                c => BackgroundColor = c);
        }

        /// <summary>
        /// Blends the background towards the colour of the slide being scrolled to; NewValue is
        /// the scrolled percentage.
        /// </summary>
        private void CarouselViewControl_OnScrolled(object sender, CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e)
        {
            var position = CarouselViewControl.Position;
            // The neighbour can be -1 or past the last slide; those get index 0's colour, so at
            // slide 0 scrolling left the blend runs from blue back to blue.
            var target = e.Direction == ScrollDirection.Right ? position + 1 : position - 1;
            BackgroundColor = Transform(e.NewValue / 100, GetPositionColor(position), GetPositionColor(target));
        }

        private void SetButtonText(int newPosition)
        {
            // The last slide is at count minus one and shows "Fermer"; every other slide shows
            // "Suivant".
            OkButton.Text = newPosition ==
                            (CarouselViewControl.ItemsSource.GetCount() - 1)
                ? "Fermer"
                : "Suivant";
        }

        private Color GetPositionColor(int position)
        {
            try
            {
                return _pageColors[position];
            }
            catch (KeyNotFoundException)
            {
                // A missing key is handled through the exception, which gives the default colour.
                return _pageColors[0];
            }
        }

        private Color Transform(double t, Color fromColor, Color toColor)
        {
            // Each channel is interpolated linearly: with t = 0.25, red going from 0 to 1 gives
            // 0.25, and t = 0 keeps fromColor.
            return Color.FromRgba(
                fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A));
        }
        
        private async void OkButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // Uses the same last-slide test as SetButtonText.
            if (CarouselViewControl.Position == (CarouselViewControl.ItemsSource.GetCount() - 1))
            {
                // The switch state is saved only here, when leaving from the last slide.
                UserSettings.Current.HideDocumentSlider = Switch.IsToggled;
                UserSettings.Current.Save();
                
                await Navigation.PopModalAsync();
            }
            else
            {
                SetButtonText(CarouselViewControl.Position + 1);
                CarouselViewControl.Position = CarouselViewControl.Position + 1;
            }
        }
    }
}
