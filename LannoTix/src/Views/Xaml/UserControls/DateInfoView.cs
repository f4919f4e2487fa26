/*
 * Renders one day as a tile with a day name, date lines, a statistic badge and a background color,
 * fitting the text to the available width. SetDateInfo binds a DateInfo and subscribes to its
 * PropertyChanged event. Later changes to Stats, AppointmentStatus or IsSelected update the badge,
 * the shape color or the background on the main thread. A tap raises Tapped with the current
 * DateInfo.
 */
using Mobile.Core.Extensions;
using Mobile.Forms.Core.Views.CustomRenderers;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Ui;
using System;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    public partial class DateInfoView
    {

        public delegate void TappedHandler(DateInfo dateInfo);

        public event TappedHandler Tapped;
        private DateInfo _dateInfo;

        public DateInfoView(DateInfo dateInfo)
        {
            InitializeComponent();
            // A width of 0 maps to the small format.
            SetDateInfo(dateInfo, 0);
        }

        public void SetDateInfo(DateInfo dateInfo, double width)
        {
            var format = GetScreenFormat(width);

            if (_dateInfo != null)
            {
                SetDayName(dateInfo, format);
                // If the tile gets the same date with the same source flag, only the day name and,
                // when selection changed, the background are refreshed. The existing subscription
                // stays in place.
                if (dateInfo.DateTime.Date == _dateInfo.DateTime.Date && dateInfo.IsFromViewModel == _dateInfo.IsFromViewModel)
                {
                    if (dateInfo.IsSelected != _dateInfo.IsSelected)
                    {
                        _dateInfo = dateInfo;
                        SetBackgroundColor();
                    }

                    return;
                }

                else
                {
                    // Detaching here stops the replaced DateInfo's changes from repainting this
                    // tile.
                    _dateInfo.PropertyChanged -= DateInfoOnPropertyChanged;
                }
               

            }

            _dateInfo = dateInfo;

            // The binding and label updates are queued to the main thread, while the subscription
            // below is attached at once.
            Device.BeginInvokeOnMainThread(() =>
            {
                BindingContext = dateInfo;
                SetDayName(dateInfo, format);
                SetBadge();
                SetBackgroundColor();
            });

            _dateInfo.PropertyChanged += DateInfoOnPropertyChanged;

        }

        public DateInfo DateInfo
        {
            get { return _dateInfo; }
        }

        private void DateInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each branch queues its change to the main thread, whichever thread raised the event.
            if (e.PropertyName == nameof(_dateInfo.Stats))
            {
                Device.BeginInvokeOnMainThread(() => SetBadge());
            }
            else if (e.PropertyName == nameof(_dateInfo.AppointmentStatus))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Shape.Color = Dictionaries.CalendarStatisticDictionary[_dateInfo.AppointmentStatus];
                });
            }
            else if (e.PropertyName == nameof(_dateInfo.IsSelected))
            {
                Device.BeginInvokeOnMainThread(() => SetBackgroundColor());
            }
        }

        /// <summary>
        /// Widths up to 60 give S, widths above 60 up to 117 give M, and wider ones give L. For
        /// example, 100 yields M.
        /// </summary>
        private static ScreenFormat GetScreenFormat(double width)
        {
            if (width <= 60)
            {
                return ScreenFormat.S;
            }
            return width <= 117 ? ScreenFormat.M : ScreenFormat.L;
        }

        /// <summary>
        /// Relays out the text for a new width without rebinding.
        /// </summary>
        public void SetDayName(DateInfo dateInfo, double width)
        {
            var format = GetScreenFormat(width);
            SetDayName(dateInfo, format);
        }

        private void SetDayName(DateInfo dateInfo, ScreenFormat format)
        {
            var date = dateInfo.DateTime;
            string line1;
            switch (format)
            {
                case ScreenFormat.S:
                default:
                    RightPanel.HorizontalOptions = LayoutOptions.Center;
                    // A date in another year shows the day with the month and then the year. A
                    // date in another month of this year shows the day and the short month name,
                    // and a date in the current month shows only the day.
                    if (date.Year != DateTime.Now.Year)
                    {
                        Line2.Text = $"{date:d/MM}";
                        Line3.Text = $"{date:yyyy}";
                        Line3.IsVisible = true;
                    }
                    else if (date.Month != DateTime.Now.Month)
                    {
                        Line2.Text = $"{date.Day}";
                        Line3.Text = $"{date:MMM}";
                        Line3.IsVisible = true;
                    }
                    else
                    {
                        Line2.Text = $"{date.Day}";
                        Line3.IsVisible = false;
                    }
                    // Only the upper-cased first letter of the short day name is shown, and Col1
                    // is hidden.
                    line1 = char.ToUpper($"{date:ddd}"[0]).ToString();
                    SetText(Col1, null);
                    break;
                case ScreenFormat.M:
                    RightPanel.HorizontalOptions = LayoutOptions.Start;
                    // Medium and large tiles put the day in Col1 and the month in Line2, and show
                    // the year only when it differs from the current one. Large tiles use the full
                    // day and month names.
                    line1 = $"{date:ddd}";
                    SetText(Col1, date.Day.ToString());
                    SetText(Line2, date.ToString("MMM", CultureInfoExtension.DateTimeUpperCase));
                    SetText(Line3, date.Year != DateTime.Now.Year ? date.Year.ToString() : null);
                    break;
                case ScreenFormat.L:
                case ScreenFormat.Xl:
                    RightPanel.HorizontalOptions = LayoutOptions.Start;
                    line1 = date.ToString("dddd", CultureInfoExtension.DateTimeUpperCase);
                    SetText(Col1, date.Day.ToString());
                    SetText(Line2, date.ToString("MMMM", CultureInfoExtension.DateTimeUpperCase));
                    SetText(Line3, date.Year != DateTime.Now.Year ? date.Year.ToString() : null);
                    break;

            }

         
            SetText(Line1, line1);
        }

        /// <summary>
        /// A null text hides the label.
        /// </summary>
        private void SetText(Label label, string text)
        {
            label.Text = text;
            label.IsVisible = text != null;
        }

        private void SetBackgroundColor()
        {
            // Precedence is selected first, then holiday, then Saturday or Sunday, then the
            // default background.
            if (_dateInfo.IsSelected)
            {
                ContentGrid.BackgroundColor = Theme.Primary;
                return;
            }

            if (_dateInfo.IsHoliday)
            {

                ContentGrid.BackgroundColor = Theme.HolidayColor;
                return;
            }

            var dayOfWeek = _dateInfo.DateTime.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
            {
                ContentGrid.BackgroundColor = Theme.WeekendColor;
                return;
            }

            ContentGrid.BackgroundColor = Theme.BackgroundColor;
        }

        private void SetBadge()
        {

            if (_dateInfo.Stats <= 0)
            {
                Shape.Color = Color.Aqua;
                Badge.IsVisible = false;
                return;
            }
            // The shape color is set only when the badge appears. Later status changes arrive
            // through the AppointmentStatus branch of the property handler.
            if (!Badge.IsVisible)
            {
                Shape.Color = Dictionaries.CalendarStatisticDictionary[_dateInfo.AppointmentStatus];
                Badge.IsVisible = true;
            }

            StatLabel.Text = _dateInfo.Stats.ToString();
            if (Device.RuntimePlatform == Device.Android)
            {
                StatLabel.Margin = new Thickness(0,-2,0,0);
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            Tapped?.Invoke(_dateInfo);
        }
    }
}
