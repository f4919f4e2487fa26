/*
 * Shows one radio item whose icon is filled when Key equals SelectedKey, using object.Equals so
 * equal boxed keys match. Items bound to the same SelectedKey work as a group: a tap writes this
 * item's Key into it, the two-way binding passes it to the source, and items whose SelectedKey
 * changes recompute their icons.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    /// <summary>
    /// A radio button: it is selected when Key equals SelectedKey, and a tap writes its Key into
    /// SelectedKey (two-way) before raising SelectionChanged.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioItemView
    {
        public delegate void SelectionChangedHandler(string text, bool isSelected);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioItemView));

        /// <summary>
        /// Both Key and SelectedKey callbacks redraw the icon, since a change on either side can
        /// change the selection.
        /// </summary>
        public static readonly BindableProperty KeyProperty =
            BindableProperty.Create(nameof(Key), typeof(object), typeof(RadioItemView),
                propertyChanged: (b, o, n) => ((RadioItemView)b).SetIcon());

        public static readonly BindableProperty SelectedKeyProperty =
            BindableProperty.Create(nameof(SelectedKey), typeof(object), typeof(RadioItemView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadioItemView)b).SetIcon());

        public event SelectionChangedHandler SelectionChanged;

        public RadioItemView()
        {
            InitializeComponent();
            TextLabel.BindingContext = this;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public object Key
        {
            get => GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public object SelectedKey
        {
            get => GetValue(SelectedKeyProperty);
            set => SetValue(SelectedKeyProperty, value);
        }

        /// <summary>
        /// Static Equals treats two nulls as equal, so an item with a null Key shows as selected
        /// while SelectedKey is null.
        /// </summary>
        private bool IsSelected => Equals(Key, SelectedKey);

        private void SetIcon()
        {
            RadioIcon.Icon = IsSelected ? AwesomeCharV5.CheckCircle : AwesomeCharV5.Circle;
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            SelectedKey = Key;
            // Right after the assignment above, Key is compared with itself, so handlers receive
            // this item's Text with true.
            SelectionChanged?.Invoke(Text, IsSelected);
        }
    }
}
