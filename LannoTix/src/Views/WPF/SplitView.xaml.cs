/*
 * A Xamarin.Forms page with a menu column and a right-hand panel that shows one view at a time.
 * Views are created once per type and cached, so switching back reuses the same instance and its
 * state. Swapping a view highlights the chosen menu item, replaces the panel's view, copies its
 * binding context and title to the page, then runs the old view's disappearing and the new view's
 * appearing hooks. The page's own appear and disappear events are forwarded to the current view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Mobile.Forms.Core.Views;
using LannoTix.Interfaces.Views;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.WPF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplitView : ContentPage
    {
        public static readonly BindableProperty PageMenuProperty =
            BindableProperty.Create(
                "PageMenu",
                typeof (Layout<View>),
                typeof (SplitView),
                default(Layout<View>),
                BindingMode.OneWay);

        /// <summary>
        /// Keyed by the type's full name, so each view type gets exactly one instance for the
        /// page's lifetime.
        /// </summary>
        private readonly Dictionary<string, View> _cacheView = new Dictionary<string, View>();
        private IWrappedView _currentView;

        public SplitView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Whenever PageMenu changes, the new layout replaces the scroll view's content.
            if (propertyName == "PageMenu")
                MenuScrollView.Content = PageMenu;
        }

        protected override async void OnAppearing()
        {
            await PanelOnAppearing(_currentView);
            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            await PanelOnDisappearing(_currentView);
            base.OnDisappearing();
        }

        public Layout<View> PageMenu
        {
            get { return (Layout<View>) GetValue(PageMenuProperty); }
            set
            {
                // Skips an unchanged value, so no redundant change notification is raised.
                if (Equals(PageMenu, value)) return;
                SetValue(PageMenuProperty, value);
                OnPropertyChanged("PageMenu");
            }
        }

        protected Task SetView<T>(object sender) where T : View, IWrappedView, new()
        {
            return SetView<T>(sender as View);
        }

        protected async Task SetView<T>(View menuItemToSelect) where T : View, IWrappedView, new()
        {
            var viewTypeName = typeof (T).ToString();
            T view;

            // The cast holds because entries are only added under the name of the type they were
            // created as.
            if (_cacheView.TryGetValue(viewTypeName, out View viewCached)) view = (T) viewCached;
            else
            {
                view = new T();
                _cacheView.Add(viewTypeName, view);
            }

            await SetView(view, menuItemToSelect);
        }

        protected async Task SetView<T>(T view, View menuItemToSelect) where T : View, IWrappedView
        {
            SetSelectedItem(menuItemToSelect);

            // The old view is kept so its disappearing hook can still run after it leaves the
            // panel.
            var oldView = _currentView;
            if (oldView != null)
                RightPanel.Children.Remove((View) oldView);

            // The panel takes the new view's binding context, so the panel's other children bind
            // to the same model.
            RightPanel.BindingContext = view.BindingContext;
            RightPanel.Children.Insert(0, view);

            _currentView = view;
            Title = _currentView.Title;

            // The old view's hook is awaited before the new view's, and both run only after the
            // swap and title change.
            await PanelOnDisappearing(oldView);
            await PanelOnAppearing(_currentView);
        }

        private async Task PanelOnAppearing(IWrappedView view)
        {
            if (view != null)
                await view.OnAppearing();
        }

        private async Task PanelOnDisappearing(IWrappedView view)
        {
            if (view != null)
                await view.OnDisappearing();
        }

        private void SetSelectedItem(VisualElement item)
        {
            item.BackgroundColor = MaterialHelper.EnumToColor(MaterialColorEnum.A700);

            // Only MenuItemView children are reset to transparent; the selected item keeps its
            // highlight, and other child types are left untouched.
            foreach (var view in PageMenu.Children)
            {
                var menuItem = view as MenuItemView;
                if (menuItem != null && item != menuItem)
                {
                    menuItem.BackgroundColor = Color.Transparent;
                }
            }
        }
    }
}
