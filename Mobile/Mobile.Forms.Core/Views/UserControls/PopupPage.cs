/*
 * A content page laid out as a two-row grid: a primary-coloured header holding the bound title and
 * a close button, and below it a ContentView that shows whatever PageContent is set to. Setting
 * PageContent replaces that body's content. The close button awaits OnClose, which by default pops
 * the top modal page; subclasses can override it, and HideCloseButton hides the button.
 */
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.UserControls
{
    /// <summary>
    /// A page shown modally: a header with the title and a close button, above PageContent.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// _body is created by its field initializer, so it already exists by the time any
        /// PageContent change reaches this callback.
        /// </summary>
        public static readonly BindableProperty PageContentProperty = BindableProperty.Create(nameof(PageContent), typeof(View), typeof(PopupPage),
            propertyChanged: (b, o, n) => ((PopupPage)b)._body.Content = (View)n);

        private readonly ContentView _body = new ContentView();
        private readonly AwesomeButtonV5 _closeButton;

        public PopupPage()
        {
            var title = new Label { TextColor = Color.White, FontSize = 20, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10, 0) };
            // Bound to the page's own Title, so the header changes whenever the title does.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            _closeButton = new AwesomeButtonV5
            {
                Icon = AwesomeCharV5.Times,
                TextColor = Color.White,
                FontSize = 20,
                BackgroundColor = Color.Transparent
            };
            _closeButton.Clicked += async (s, e) => await OnClose();

            // The first column takes the remaining width for the title; the Auto second column is
            // as wide as the close button.
            var header = new Grid { BackgroundColor = MaterialColorEnum.Primary.EnumToColor(), Padding = 5, ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            header.Children.Add(title);
            header.Children.Add(_closeButton, 1, 0);
            // An Auto header row over a body row that takes the remaining height; zero row spacing
            // leaves no gap between them.
            var grid = new Grid { RowSpacing = 0, RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition() } };
            grid.Children.Add(header);
            grid.Children.Add(_body, 0, 1);
            Content = grid;
        }

        public View PageContent
        {
            get => (View)GetValue(PageContentProperty);
            set => SetValue(PageContentProperty, value);
        }

        public void HideCloseButton()
        {
            _closeButton.IsVisible = false;
        }

        /// <summary>
        /// Closes the page; the close button calls it.
        /// </summary>
        protected virtual Task OnClose()
        {
            // Removes whatever page is on top of the modal stack.
            return Navigation.PopModalAsync();
        }
    }
}
