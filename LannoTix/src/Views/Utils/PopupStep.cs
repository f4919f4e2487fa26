/*
 * Describes one step of the step-by-step popup: the view to show, an optional title and toolbar
 * button, flags that suppress its fades, and two overridable hooks that run when it is shown and
 * when it is hidden. Each setter stores the value and raises change notification only when the
 * value differs from the current one. The property name for that notification is taken from the
 * calling member.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LannoTix.Views.Utils
{
    public class PopupStep : View
    {
        private Button _toolbarAction;
        private View _view;
        private string _title;
        private bool _disablePageInAnimation;
        private bool _disablePageOutAnimation;

        public Button ToolbarAction
        {
            get { return _toolbarAction; }
            set
            {
                if (Equals(_toolbarAction, value)) return;
                _toolbarAction = value;
                OnPropertyChanged();
            }
        }

        public View View
        {
            get { return _view; }
            set
            {
                if (Equals(_view, value)) return;
                _view = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // string.Equals compares ordinally, so switching between null and an empty string
                // still counts as a change.
                if (string.Equals(_title, value)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public bool DisablePageInAnimation
        {
            get { return _disablePageInAnimation; }
            set
            {
                if (_disablePageInAnimation == value) return;
                _disablePageInAnimation = value;
                OnPropertyChanged();
            }
        }

        public bool DisablePageOutAnimation
        {
            get { return _disablePageOutAnimation; }
            set
            {
                if (_disablePageOutAnimation == value) return;
                _disablePageOutAnimation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The popup awaits this after the fade-in completes; the base version does nothing and
        /// returns a completed task.
        /// </summary>
        public virtual Task CreateAccountAndAnimateInAsync()
        {
            return Task.FromResult((object)null);
        }

        /// <summary>
        /// The popup awaits this before the step's fade-out, while its view is still displayed; the
        /// base version returns a completed task.
        /// </summary>
        public virtual Task AnimateOutAsync()
        {
            return Task.FromResult((object)null);
        }
    }
}
