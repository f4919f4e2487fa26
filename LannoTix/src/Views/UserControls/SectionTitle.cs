/*
 * Label whose text is a FormattedString of two spans, an icon glyph followed by the title, both
 * drawn in Theme.Primary. Setting Icon or Title updates the matching span in place instead of
 * rebuilding the formatted text.
 */
using System;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public class SectionTitle : Label
    {
        private readonly AwesomeSpanV5 _iconSpan;
        private readonly Span _textSpan;

        private AwesomeCharV5 _icon;
        private string _title;

        public SectionTitle()
        {
            _iconSpan = new AwesomeSpanV5
            {
                FontSize = 20,
                AwesomeStyle = AwesomeStyle.Solid,
                TextColor = Theme.Primary
            };

            _textSpan = new Span
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Theme.Primary,
            };

            // The spans are added icon first, so the glyph always comes before the title text.
            FormattedText = new FormattedString();
            FormattedText.Spans.Add(_iconSpan);
            FormattedText.Spans.Add(_textSpan);
        }

        public AwesomeCharV5 Icon
        {
            get => _icon;
            set
            {
                if (_icon == value)
                {
                    return;
                }

                _iconSpan.Icon = value;
                _icon = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                // The leading space separates the title from the icon, so the title "Events" is
                // shown as " Events", and a null title leaves only the space.
                _textSpan.Text = $" {value}";
                _title = value;
                OnPropertyChanged();
            }
        }
    }
}
