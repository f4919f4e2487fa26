/*
 * Content view holding a bindable title label and one swappable child view, with a larger, wider
 * label outside Windows platforms.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls {
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class TitleWithIndicatorCView : ContentView {

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                propertyName: nameof(Title),
                returnType: typeof(string),
                declaringType: typeof(TitleWithIndicatorCView));

        public TitleWithIndicatorCView() { InitializeComponent();
            // Both the UWP constant and the literal "Windows" are excluded from resizing.
            if (Device.RuntimePlatform != Device.UWP && Device.RuntimePlatform != "Windows") {
                TitleLabel.FontSize = 24;
                TitleLabel.WidthRequest = 300;
            }
        }

        public string Title {
            get => (string)GetValue(TitleProperty);
            set {
                // Equal values return early, so no redundant change notification fires.
                if (Title == value) {
                    return;

                }
                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        public void SetView(View view) {
            // Clearing first keeps one child; each call replaces the previous view.
            this.Layout.Children.Clear();
            this.Layout.Children.Add(view);
        }
    }
}
