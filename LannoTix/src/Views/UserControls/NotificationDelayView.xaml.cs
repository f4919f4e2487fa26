/*
 * Keeps a slider and a text label in step with a two-way bindable notification delay. Changes from
 * code or bindings go through OnPropertyChanged, which moves the slider and relabels. Slider drags
 * are rounded to whole steps and written back to Delay.
 */
using System;

using LannoTix.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDelayView : Grid
    {
		/// <summary>
		/// Default is NoDelay, and TwoWay sends slider-driven changes back to the bound source.
		/// </summary>
		public static readonly BindableProperty DelayProperty = BindableProperty.Create("Delay", typeof(NotificationDelay), typeof(NotificationDelayView), NotificationDelay.NoDelay, BindingMode.TwoWay);
		public NotificationDelayView()
        {
            InitializeComponent();
        }

        public NotificationDelay Delay
		{
            get => (NotificationDelay)GetValue(DelayProperty);
			set
			{
				// Skipping equal values avoids redundant notifications and label refreshes.
				if (Delay == value)
					return;

				SetValue(DelayProperty, value);
				OnPropertyChanged(nameof(Delay));
			}
		}

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Bindings that call SetValue directly bypass the CLR setter, but Xamarin still raises
            // this override with the property's name.
            if (propertyName == nameof(Delay))
                SetDelayName(true);

            base.OnPropertyChanged(propertyName);
        }

        void SetDelayName(bool setSlider)
		{
            if (setSlider)
                Slider.Value = (int)Delay;

            // A value with no matching case leaves the previous label text unchanged.
            switch (Delay)
			{
                case NotificationDelay.NoDelay:
                    TextDelay.Text = "Aucun";
                    break;

                case NotificationDelay.Hour1:
                    TextDelay.Text = "1 heure";
                    break;

                case NotificationDelay.Hour2:
                    TextDelay.Text = "2 heures";
                    break;

                case NotificationDelay.Hour4:
                    TextDelay.Text = "4 heures";
                    break;

                case NotificationDelay.Hour8:
                    TextDelay.Text = "8 heures";
                    break;

                case NotificationDelay.Day1:
                    TextDelay.Text = "24 heures";
                    break;
            }

        }

        void Slider_OnValueChanged(object sender, ValueChangedEventArgs e)
		{
            // Snaps to whole steps, so 2.6 becomes 3, which is then cast to the enum.
            double newStep = Math.Round(e.NewValue / 1) * 1;
			// Setting Slider.Value below raises ValueChanged again, and this equality check ends
			// that second pass.
			if (newStep == (int)Delay)
				return;

			Slider.Value = newStep;
			Delay = (NotificationDelay)newStep;

            SetDelayName(false);
        }
    }

}
