/*
 * A label paired with a toggle state. The label text lives in a private field and is pushed
 * straight into the Label on each change. IsToggled is a bindable property that binds two-way by
 * default, so bound view-model values receive user toggles.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchWithLabelView
    {
        private string _text;

        public string Text
        {
            get => _text;

            set
            {
                if (Equals(Text, value))
                {
                    return;
                }

                _text = value;
                OnPropertyChanged();
                // Label is only updated when the text actually changes, because of the early
                // return.
                Label.Text = value;
            }
        }

        /// <summary>
        /// It starts false and binds two-way unless a binding states otherwise.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            propertyName: nameof(IsToggled),
            returnType: typeof(bool),
            declaringType: typeof(SwitchWithLabelView),
            defaultValue:false,
            defaultBindingMode:BindingMode.TwoWay);

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);

            set
            {
                if (IsToggled == value)
                {
                    return;
                }

                SetValue(IsToggledProperty, value);
                OnPropertyChanged();
            }
        }

        public SwitchWithLabelView()
        {
            InitializeComponent();
        }
    }
}
