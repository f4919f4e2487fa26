/*
 * Holds the controls and date of one calendar day cell and restyles them. Update writes the day
 * number and picks the colors. SetBadge must run before SetStatisitic, which fills in the badge's
 * count and shape color. The second Update overload calls the first, then applies a caller-given
 * color and hides the badge and the today marker.
 */
using LannoTix.Helpers;
using Mobile.Core.Views.Fonts;
using Mobile.Forms.Core.Views.CustomRenderers;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml.UserControls
{
    public class CalendarItem
    {
        private Label _statLabel;
        private LocalShapeView _localShapeView;
        public Button Button { get; set; }
        public BoxView BoxView { get; set; }
        public View TodayCircle { get; set; }
        public View StatBadge { get; private set; }
        public int Stat { get; private set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        /// <summary>
        /// Until this runs, SetStatisitic has no label or shape to write to.
        /// </summary>
        public void SetBadge(Label label, LocalShapeView localShapeView, View layout)
        {
            _statLabel = label;
            StatBadge = layout;
            _localShapeView = localShapeView;

        }

        public void SetStatisitic(int val, Color color)
        {
            Stat = val;
            _localShapeView.Color = color;
            _statLabel.Text = val.ToString();
        }

        /// <summary>
        /// The current date takes precedence, with a primary background and white text. Otherwise a
        /// holiday gets the holiday color, and any other day is white. Button and BoxView must
        /// already be assigned.
        /// </summary>
        public void Update(int day, int month, int year, bool isCurrentDate, bool isHoliday)
        {
            Button.Text = day.ToString();
            Day = day;
            Month = month;
            Year = year;
            if (isCurrentDate)
            {
                BoxView.BackgroundColor = Views.UserControls.Theme.Primary;
                Button.TextColor = Color.White;
            }
            else
            {
                if (isHoliday)
                {
                    BoxView.BackgroundColor = Views.UserControls.Theme.HolidayColor;
                    Button.TextColor = Color.Black;
                }
                else
                {
                    BoxView.BackgroundColor = Color.White;
                    Button.TextColor = Color.Black;

                }
            }
        }

        /// <summary>
        /// False is passed for the current date, so today's styling never applies here. A holiday
        /// keeps its holiday color instead of the given one.
        /// </summary>
        public void Update(int day, int month, int year, Color boxViewBackgroundColor, bool isHoliday)
        {
            Update(day, month, year, false, isHoliday);
            if (!isHoliday)
            {
                BoxView.BackgroundColor = boxViewBackgroundColor;
            }

            // The badge and the today marker are optional, so each is checked for null before it
            // is hidden.
            if (StatBadge != null)
            {
                StatBadge.IsVisible = false;
            }
            if (TodayCircle != null)
            {
                TodayCircle.IsVisible = false;
            }
        }

        
    }
}
