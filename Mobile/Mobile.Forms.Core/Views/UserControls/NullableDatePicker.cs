/*
 * A content view pairs a DatePicker with a clear button and keeps a nullable, two-way bindable
 * date in step with them. Picking a date, or closing the picker while the date is empty, sets
 * NullableDate. The clear button sets it to null. Each change of the property runs Show, which
 * updates the picker and the button and raises DateChanged.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.UserControls
{
    /// <summary>
    /// A date picker whose date can be left empty: a button clears it.
    /// </summary>
    public class NullableDatePicker : ContentView
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(NullableDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((NullableDatePicker)b).Show((DateTime?)n));

        private readonly DatePicker _picker = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly AwesomeButtonV5 _clearButton = new AwesomeButtonV5 { Icon = AwesomeCharV5.Times, BackgroundColor = Color.Transparent };

        /// <summary>
        /// Raised with the new date (null when cleared).
        /// </summary>
        public event EventHandler<DateTime?> DateChanged;

        public NullableDatePicker()
        {
            _picker.DateSelected += (s, e) =>
            {
                // A null date always takes the picked one. The same day keeps the stored value,
                // time of day included.
                if (NullableDate?.Date != e.NewDate)
                    NullableDate = e.NewDate;
            };
            // Closing the picker on an empty date takes the date it showed.
            _picker.Unfocused += (s, e) => NullableDate = NullableDate ?? _picker.Date;
            _clearButton.Clicked += (s, e) => NullableDate = null;
            // The default null raises no propertyChanged, so the empty look is set here.
            Show(null);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _picker, _clearButton } };
        }

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        private void Show(DateTime? date)
        {
            // An empty date shows dashes, but the picker keeps its last date, which Unfocused then
            // takes.
            _picker.Format = date == null ? "--/--/----" : "dd/MM/yyyy";
            if (date != null)
                _picker.Date = date.Value;
            _clearButton.IsVisible = date != null;
            DateChanged?.Invoke(this, date);
        }
    }
}
