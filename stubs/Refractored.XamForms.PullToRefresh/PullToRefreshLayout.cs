// Stand-in for Refractored.XamForms.PullToRefresh (PullToRefreshLayout): a ContentView whose pull
// gesture runs the refresh command and shows the refreshing state.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    /// <summary>
    /// The library's layout also has RefreshCommandParameter and RefreshBackgroundColor properties,
    /// which this stub leaves out.
    /// </summary>
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshColorProperty =
            BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(PullToRefreshLayout), Color.Default);

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public Color RefreshColor
        {
            get => (Color)GetValue(RefreshColorProperty);
            set => SetValue(RefreshColorProperty, value);
        }

        /// <summary>The user's pull (called by the platform): refreshes unless disabled or already refreshing.</summary>
        public void Pull()
        {
            if (!IsPullToRefreshEnabled || IsRefreshing)
            {
                return;
            }
            var command = RefreshCommand;
            if (command != null && !command.CanExecute(null))
            {
                return;
            }
            IsRefreshing = true;
            // Runs the command with null, where the library's renderers pass
            // RefreshCommandParameter to both CanExecute and Execute.
            command?.Execute(null);
        }
    }
}
