/*
 * Shows the notification settings as a scrollable view that a ContentPageBase hosts through
 * IWrappedView. When the view appears, it sets HasPopNotificationsParameters on the current user
 * settings and saves them. When it disappears, it calls Send on its view model. If it was built
 * for a popup, assigning ParentPage adds a toolbar item that pops the modal and shows
 * ValidateButton.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Parameters;
using LannoTix.Views.PagesBase;

namespace LannoTix.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsParametersView : ScrollView, IWrappedView
    {
        private ContentPageBase _parentPage;
        /// <summary>
        /// Set only in the constructor; decides whether assigning ParentPage adds the pop-modal
        /// toolbar item and reveals ValidateButton.
        /// </summary>
        private readonly bool _fromPopupPage;

        public NotificationsParametersView() : this(false)
        {
        }

        public NotificationsParametersView(bool fromPopupPage)
        {
            _fromPopupPage = fromPopupPage;
            InitializeComponent();
        }

        public string Title => "Paramètres de notifications";

        public async Task OnDisappearing()
        {
            // BindingContext must be a NotificationsParametersViewModel, or this cast throws
            // InvalidCastException.
            await ((NotificationsParametersViewModel) BindingContext).Send();
        }

        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                // Assigning the same page again returns here, so the toolbar item is not added a
                // second time.
                if (Equals(_parentPage, value))
                {
                    return;
                }
                _parentPage = value;
                OnPropertyChanged("ParentPage");

                if (_fromPopupPage)
                {
                    _parentPage.AddPopModalToolbarItem();
                    ValidateButton.IsVisible = true;
                }
            }
        }

        public Task OnAppearing()
        {
            var userSettings = UserSettings.Current;
            userSettings.HasPopNotificationsParameters = true;
            userSettings.Save();
            // All the work above is synchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }

        private async void Button_OnClicked(object sender, System.EventArgs e)
        {
            // Removes the top page from the modal stack.
            await Navigation.PopModalAsync();
        }
    }
}
