// Stand-in for Android.Views, Android.Widget, Android.Text and Android.Animation (Mono.Android): the native
// views the renderers set up, and toasts (printed).
using Android.Content;
using Android.Host;

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>The press animation (elevation, shadow); null removes it.</summary>
        public Android.Animation.StateListAnimator StateListAnimator { get; set; } = new Android.Animation.StateListAnimator();
    }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 128
    }

    public static class TextUtils
    {
        public enum TruncateAt
        {
            End
        }
    }
}

namespace Android.Text.Format
{
    /// <summary>MainActivity imports this namespace; nothing of it is called.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public bool SingleLine { get; private set; }
        public bool HorizontallyScrolling { get; private set; }
        public bool SelectAllOnFocus { get; private set; }
        public Android.Text.InputTypes InputType { get; private set; } = Android.Text.InputTypes.ClassText;
        public Android.Text.TextUtils.TruncateAt? Ellipsize { get; set; }

        /// <summary>
        /// Only stores the flag; Android's SetSingleLine(true) also turns on horizontal scrolling
        /// and keeps the view to one line.
        /// </summary>
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
        public void SetHorizontallyScrolling(bool whether) => HorizontallyScrolling = whether;
        public void SetSelectAllOnFocus(bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;
        public void SetRawInputType(Android.Text.InputTypes type) => InputType = type;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

        /// <summary>
        /// Prints the text to Phone.Out and ignores MakeText's context and duration; Android draws
        /// the toast on screen for that duration.
        /// </summary>
        public void Show() => Phone.Out.WriteLine("[toast] " + _text);
    }
}
