/*
 * Wraps a view that implements IWrappedView in a page, which takes the view's binding context,
 * title and background. The page's appearing and disappearing calls are passed to the view and
 * awaited before the base handlers run.
 */
using LannoTix.Interfaces.Views;
using LannoTix.Models;
using LannoTix.ViewModels;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml
{
    public class PageWrapper<T> : ContentPageBase where T : View, IWrappedView, new()
    {
        private readonly T _content;

        public PageWrapper() : this(new T()) { }

        public PageWrapper(T content)
        {
            _content = content;
            BindingContext = content.BindingContext;

            // Only views whose binding context derives from PageViewModelBase get the
            // "TemplateBase" control template from application resources.
            if (content.BindingContext is PageViewModelBase)
                ControlTemplate = Application.Current.Resources["TemplateBase"] as ControlTemplate;

            // Falls back to white when the resource is missing or is not a Color.
            BackgroundColor = Application.Current.Resources["FormPageBackground"] as Color? ?? Color.White;

            Content = content;
            Title = content.Title;

            // Gives the view a link back to the page that hosts it.
            content.ParentPage = this;
        }

        protected override async void OnAppearing()
        {
            await _content.OnAppearing();

            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            await _content.OnDisappearing();

            base.OnDisappearing();
        }
    }
}
