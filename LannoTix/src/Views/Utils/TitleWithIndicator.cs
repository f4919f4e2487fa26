/*
 * Defines an activity indicator bound to a WorkInProgress flag, and a centered horizontal header
 * that shows a TitleLabel, an optional extra view and that indicator. The header's bindable Title
 * is passed on to the inner TitleLabel, so a binding on the header updates the text shown.
 */
using System;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using ActivityIndicator = Xamarin.Forms.ActivityIndicator;

namespace LannoTix.Views.Utils
{
    public class ActivityIndicatorForm : ActivityIndicator
    {
        

        /// <summary>
        /// IsRunning and IsVisible are both bound to WorkInProgress on the inherited binding
        /// context. The spinner runs and takes space only while that value is true.
        /// </summary>
        public ActivityIndicatorForm()
        {
            
            HeightRequest = 24;
            this.SetBinding(IsRunningProperty, "WorkInProgress");
            this.SetBinding(IsVisibleProperty, "WorkInProgress");
        }
    }

    public class TitleWithIndicator : StackLayout
    {
        private static void OnTitleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((TitleWithIndicator)bindable).TitleLabel.Title = (string)newvalue;
        }

        /// <summary>
        /// Created by every constructor but added to the children only by the ones that take a
        /// title.
        /// </summary>
        private readonly ActivityIndicatorForm _activityIndicator;

        /// <summary>
        /// Exposed so that callers can restyle the title or set it directly.
        /// </summary>
        public readonly TitleLabel TitleLabel;

        /// <summary>
        /// Creates the parts but adds no children. The other constructors fill the stack, and a
        /// header built with this one alone shows nothing.
        /// </summary>
        public TitleWithIndicator()
        {
            _activityIndicator =
                new ActivityIndicatorForm();
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            
            TitleLabel = new TitleLabel { HorizontalTextAlignment = TextAlignment.Center };
            // The fixed 300-unit width applies everywhere except UWP and the "Windows" platform.
            if (Device.RuntimePlatform != Device.UWP && Device.RuntimePlatform != "Windows")
            {
                TitleLabel.WidthRequest = 300;
            }
        } 

        /// <summary>
        /// The children are placed left to right in this order: title, the given view, then the
        /// indicator.
        /// </summary>
        public TitleWithIndicator(string title, View view): this()
        {
            TitleLabel.Title = title;
            Children.Add(TitleLabel);
            Children.Add(view);
            Children.Add(_activityIndicator);
        }

        public TitleWithIndicator(string title) : this()
        {
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.Title = title;
            Children.Add(TitleLabel);
            Children.Add(_activityIndicator);
        }

        /// <summary>
        /// When this value changes, OnTitleChanged copies it into TitleLabel.Title, which in turn
        /// sets the label's Text.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                propertyName: "Title",
                returnType: typeof(string),
                declaringType: typeof(TitleWithIndicator),
                defaultValue:string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnTitleChanged);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                if (string.Equals(Title, value, StringComparison.Ordinal)) return;
                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }
    }
}
