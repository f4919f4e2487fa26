/*
 * Lays out a wrapping row of icon buttons, one per entry of IconsHelper.SlotIcons, and keeps the
 * selection in the bindable Icons array. Each selected icon is stored as its own power of two, 1
 * << index, not as one combined mask. A click animates the button, then replaces Icons with a new
 * array that has that flag added or removed. The resulting property change recolors every button
 * as selected or unselected.
 */
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Helpers;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public class IconsSelectorView : FlexLayout
    {
        public static readonly BindableProperty IconsProperty = BindableProperty.Create(nameof(Icons), typeof(int[]), typeof(IconsSelectorView), null, BindingMode.TwoWay);

        /// <summary>
        /// Holds the buttons in SlotIcons order, so _buttons[i] matches flag 1 &lt;&lt; i in
        /// SetButtonsColor.
        /// </summary>
        private readonly List<AwesomeButtonV5> _buttons;

        private readonly Color _unselectedColor;
        private readonly Color _selectedColor;

        public int[] Icons
        {
            get => (int[]) GetValue(IconsProperty);
            set
            {
                // Arrays compare by reference here, so only a new array instance counts as a
                // change and triggers recoloring.
                if (Equals(Icons, value)) return;
                SetValue(IconsProperty, value);
                OnPropertyChanged();
            }
        }

        public IconsSelectorView()
        {
            Wrap = FlexWrap.Wrap;
            JustifyContent = FlexJustify.Start;

            var iconLen = IconsHelper.SlotIcons.Length;
            _buttons = new List<AwesomeButtonV5>(iconLen);
            _unselectedColor = MaterialColorEnum.White38.EnumToColor();
            _selectedColor = MaterialColorEnum.Blue600.EnumToColor();

            for (var i = 0; i < iconLen; i++)
            {
                // Copied on each pass so each click handler captures its own index rather than the
                // shared loop variable.
                var iconIndex = i;
                var icon = IconsHelper.SlotIcons[i];
                var btn = new AwesomeButtonV5
                {
                    Icon = icon,
                    FontSize = 28,
                    Margin = new Thickness(8),
                    AwesomeStyle = Mobile.Core.Views.AwesomeV5.AwesomeStyle.Regular,
                    TextColor = _unselectedColor
                };
                btn.Clicked += async (s, a) =>
                {
                    await AnimationHelper.TapButtonAnimation(s);
                    // Example: clicking the third button gives 1 << 2 = 4; Icons {1, 4} becomes
                    // {1}, null becomes {4}, and {1} becomes {1, 4}.
                    var bitPosition = 1 << iconIndex;
                    if (Icons?.Contains(bitPosition) == true)
                        Icons = Icons.Where(x => x != bitPosition).ToArray();
                    else
                    {
                        if (Icons == null)
                            Icons = new[] {bitPosition};
                        else
                        {
                            // Builds a new array instead of editing in place, because the setter
                            // ignores the same array reference.
                            var temp = Icons.ToList();
                            temp.Add(bitPosition);
                            Icons = temp.ToArray();
                        }
                    }
                };
                _buttons.Add(btn);
                Children.Add(btn);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == nameof(Icons))
            {
                // Null and empty both mean nothing is selected.
                if (Icons == null || !Icons.Any())
                    ResetButtonsColor();
                else
                    SetButtonsColor();
            }

            base.OnPropertyChanged(propertyName);
        }

        private void ResetButtonsColor()
        {
            _buttons.ForEach(x => x.TextColor = _unselectedColor);
        }

        private void SetButtonsColor()
        {
            for (var i = 0; i < IconsHelper.SlotIcons.Length; i++)
                _buttons[i].TextColor = Icons.Contains(1 << i) ? _selectedColor : _unselectedColor;
        }
    }
}
