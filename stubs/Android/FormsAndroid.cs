// Stand-in for Xamarin.Forms.Platform.Android: the Forms activity and Forms.Init start the headless Forms
// platform (stubs/FormsPlatform) as the Android platform; the renderer bases the app's renderers derive from.
using AndroidX.AppCompat.App;
using FormsPlatform;
using Context = Android.Content.Context;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, global::Android.OS.Bundle bundle) => HeadlessPlatform.Init(Device.Android);
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Shows the application and starts it.</summary>
        protected void LoadApplication(Application application) => HeadlessPlatform.LoadApplication(application);

        /// <summary>The application sleeps while the activity is hidden, and resumes when it shows again.</summary>
        protected override void OnStop() => Application.Current?.SendSleep();

        protected override void OnRestart() => Application.Current?.SendResume();
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Base of a renderer: the Forms element and the native control that shows it.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }
    }
}
