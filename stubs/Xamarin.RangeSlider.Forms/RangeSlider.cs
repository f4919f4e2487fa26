// Stand-in for Xamarin.RangeSlider.Forms (RangeSlider): a two-thumb slider; a drag keeps each thumb
// between the bounds and the other thumb, snapped to StepValue.
using System;
using Xamarin.Forms;
using Xamarin.RangeSlider.Common;

namespace Xamarin.RangeSlider.Common
{
    public enum Thumb
    {
        None,
        Lower,
        Upper
    }
}

namespace Xamarin.RangeSlider.Forms
{
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty = Create(nameof(MinimumValue), 0f);
        public static readonly BindableProperty MaximumValueProperty = Create(nameof(MaximumValue), 1f);
        public static readonly BindableProperty LowerValueProperty = Create(nameof(LowerValue), 0f, BindingMode.TwoWay);
        public static readonly BindableProperty UpperValueProperty = Create(nameof(UpperValue), 1f, BindingMode.TwoWay);
        public static readonly BindableProperty StepValueProperty = Create(nameof(StepValue), 0f);
        public static readonly BindableProperty StepValueContinuouslyProperty = Create(nameof(StepValueContinuously), false);
        public static readonly BindableProperty ShowTextAboveThumbsProperty = Create(nameof(ShowTextAboveThumbs), false);

        public event EventHandler DragStarted;

        public event EventHandler DragCompleted;

        public float MinimumValue
        {
            get => (float)GetValue(MinimumValueProperty);
            set => SetValue(MinimumValueProperty, value);
        }

        public float MaximumValue
        {
            get => (float)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public float LowerValue
        {
            get => (float)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public float UpperValue
        {
            get => (float)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public float StepValue
        {
            get => (float)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public bool StepValueContinuously
        {
            get => (bool)GetValue(StepValueContinuouslyProperty);
            set => SetValue(StepValueContinuouslyProperty, value);
        }

        public bool ShowTextAboveThumbs
        {
            get => (bool)GetValue(ShowTextAboveThumbsProperty);
            set => SetValue(ShowTextAboveThumbsProperty, value);
        }

        /// <summary>The text shown above a thumb for its value.</summary>
        public Func<Thumb, float, string> FormatLabel { get; set; }

        /// <summary>The user's drag of a thumb to a value (called by the platform).</summary>
        public void Drag(Thumb thumb, float value)
        {
            // Both drag events fire inside this one call, so a DragStarted handler sees the old
            // values and a DragCompleted handler the new ones; in the library they follow the
            // start and end of the user's touch.
            DragStarted?.Invoke(this, EventArgs.Empty);
            value = Math.Max(MinimumValue, Math.Min(MaximumValue, value));
            if (StepValue > 0)
            {
                value = MinimumValue + (float)Math.Round((value - MinimumValue) / StepValue) * StepValue;
            }
            if (thumb == Thumb.Lower)
            {
                LowerValue = Math.Min(value, UpperValue);
            }
            else if (thumb == Thumb.Upper)
            {
                UpperValue = Math.Max(value, LowerValue);
            }
            DragCompleted?.Invoke(this, EventArgs.Empty);
        }

        private static BindableProperty Create<T>(string name, T defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, typeof(T), typeof(RangeSlider), defaultValue, mode);
        }
    }
}
