/*
 * A Label that shows TextWhenNull in italics and in Theme.NoInfoColor whenever TextNullable is
 * null or empty, and brings back the earlier color and font attributes when real text arrives. The
 * last color and attributes that are not the placeholder's are kept in nullable fields.
 * OnPropertyChanged keeps recording color changes made from outside, and it puts the placeholder
 * color back while the label is in its null state.
 */
using System;
using LannoTix.Views.UserControls;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml.UserControls
{
    public class LabelNullable : Label
    {
        /// <summary>
        /// These stay null until a value has been captured, and while they are null SetText
        /// restores nothing.
        /// </summary>
        private Color? _textColor = null;
        private FontAttributes? _fontAttributes = null;
        private string _textWhenNull;
        private bool _isNull = false;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(TextColor))
            {
                //Prevent for cancel when setted programmaticaly
                if (TextColor != Theme.NoInfoColor)
                {
                    _textColor = TextColor;
                }

                // Putting the placeholder color back raises this method again. Because that color
                // is not cached and the value no longer changes, the second pass stops there.
                if (_isNull)
                {
                    TextColor = Theme.NoInfoColor;
                }
            }
        }

        public static readonly BindableProperty TextNullableProperty = BindableProperty.Create(nameof(TextNullable), typeof(string), typeof(LabelNullable), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: TextNullableChanged);
        private static void TextNullableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LabelNullable)bindable).SetText((string)newValue);
        }

        private void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                _isNull = true;
                Text = TextWhenNull;

                //Prevent for cancel when setted programmaticaly
                if (TextColor != Theme.NoInfoColor)
                {
                    _textColor = TextColor;
                }

                // An Italic value counts as the placeholder style and is not cached, so a label
                // that was already italic keeps whatever earlier value was stored.
                if (FontAttributes != FontAttributes.Italic)
                {
                    _fontAttributes = FontAttributes;
                }

                TextColor = Theme.NoInfoColor;
                FontAttributes = FontAttributes.Italic;
                return;
            }

            // Restores the cached color and attributes, if any, that were replaced while the
            // placeholder was shown.
            _isNull = false;
            Text = text;

            if (_textColor.HasValue)
            {
                TextColor = _textColor.Value;
            }

            if (_fontAttributes.HasValue)
            {
                FontAttributes = _fontAttributes.Value;
            }
        }

        public string TextNullable
        {
            get { return (string)GetValue(TextNullableProperty); }
            set
            {
                // The ordinal check skips SetValue for identical text. For new text, SetText runs
                // through the TextNullableChanged callback.
                if (string.Equals(TextNullable, value, StringComparison.Ordinal))
                    return;

                SetValue(TextNullableProperty, value);
                OnPropertyChanged(nameof(TextNullable));
            }
        }

        public string TextWhenNull
        {
            get { return _textWhenNull; }
            set
            {
                if (string.Equals(_textWhenNull, value, StringComparison.Ordinal))
                    return;

                _textWhenNull = value;
                OnPropertyChanged(nameof(TextWhenNull));
                // Applies the current text again, so a new placeholder shows at once while
                // TextNullable is null or empty.
                SetText(TextNullable);
            }
        }
    }
}
