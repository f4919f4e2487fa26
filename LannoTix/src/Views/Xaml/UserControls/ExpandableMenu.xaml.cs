/*
 * A content view that grows a panel of tappable icon-and-caption buttons out of one trigger button
 * and shrinks it back again. Setting Items rebuilds the button views, pairs each view with its
 * item, and works out the full panel size from the largest grid coordinates. Open and Close
 * animate one value between 0 and 1. PositionFromAnimation scales the panel size, the overlay
 * opacity and every button margin by that value, so the buttons slide out of the top-left corner
 * to their grid cells. Open stretches the layout before it animates, and Close puts back End
 * alignment only when its animation has finished.
 */
using LannoTix.Extensions;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Collections.Generic;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models.Local;
using System;
using System.Threading.Tasks;

namespace LannoTix.Views.Xaml.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpandableMenu : ContentView
    {
        const int ItemSize = 80;
        double _maxWidth;
        double _maxHeight;
        /// <summary>
        /// Static, so every menu instance shares this counter. Each Open or Close raises it, which
        /// gives each animation call a name no earlier call has used.
        /// </summary>
        static int _animationCount = 0;
        const uint TransitionDuration = 250;
        const uint Rate = 32;
        const string LogoResource = "squares.png";
        const double OverlayOpacity = 1;
        bool _isOpen = false;
        IEnumerable<ExpandableMenuItem> _items;
        readonly Easing _easing = Easing.SpringOut;
        /// <summary>
        /// Pairs each item with its view, so PositionFromAnimation can place each view from its
        /// item's Left and Top cell indexes.
        /// </summary>
        readonly List<Tuple<ExpandableMenuItem, View>> _elements = new List<Tuple<ExpandableMenuItem, View>>();

        public ExpandableMenu()
        {
            InitializeComponent();
            MoreActionImage.Source = LocalImageSource.FromFile(LogoResource);
        }

        public IEnumerable<ExpandableMenuItem> Items
        {
            get
            {
                return _items;
            }

            set
            {
                // object.Equals on the collection itself means that assigning the same instance
                // again, even after changing its contents, does not rebuild the panel.
                if (object.Equals(Items, value))
                {
                    return;
                }

                _items = value;

                RefreshPanel();

                OnPropertyChanged(nameof(Items));
            }
        }

        void RefreshPanel()
        {
            ButtonPanel.Children.Clear();
            _elements.Clear();

            // A null or empty Items leaves the panel with no buttons and skips the size
            // calculation.
            if (Items == null || !Items.Any())
            {
                return;
            }

            int maxTop = 0;
            int maxLeft = 0;

            foreach (ExpandableMenuItem item in Items)
            {
                ExpandableMenuItemView view = new ExpandableMenuItemView(item, this)
                {
                    HeightRequest = ItemSize,
                    WidthRequest = ItemSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };

                if (item.Top > maxTop)
                {
                    maxTop = item.Top;
                }

                if (item.Left > maxLeft)
                {
                    maxLeft = item.Left;
                }

                ButtonPanel.Children.Add(view);
                _elements.Add(new Tuple<ExpandableMenuItem, View>(item, view));
            }

            // Worked example: a maxLeft of 2 gives a width of 3 * 80 = 240. Because of Math.Max, a
            // maxTop of 0 still gives a height of (1 + 1) * 80 = 160, so the panel is always at
            // least two rows tall, and a maxTop of 3 gives 320.
            _maxWidth = (double)((maxLeft + 1) * ItemSize);
            _maxHeight = (double)((Math.Max(maxTop, 1) + 1) * ItemSize);
        }

        /// <summary>
        /// Waits 300 ms, opens the menu, holds it open for 1300 ms and then closes it. It does not
        /// check whether the menu is already open.
        /// </summary>
        public async Task Wiz()
        {
            await Task.Delay(300);
            Open();
            await Task.Delay(1300);
            Close();
        }

        public void Toggle()
        {
            if (_isOpen)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        void Open()
        {
            // The HasAnimatedPatientMenuButton flag is saved only by the first Open, and later
            // opens skip the save.
            if (!UserSettings.Current.HasAnimatedPatientMenuButton)
            {
                UserSettings.Current.HasAnimatedPatientMenuButton = true;
                UserSettings.Current.Save();
            }

            _animationCount++;
            _isOpen = true;

            // The view and its grid fill their parent before the animation starts, so the overlay
            // and the growing panel have room to draw.
            SetGridLayoutOption(LayoutOptions.FillAndExpand);

            try
            {
                // Steps the value from 0 to 1 every Rate ms over TransitionDuration ms. If Animate
                // throws, the menu jumps straight to the fully open layout instead.
                this.Animate($"Animation{_animationCount}", PositionFromAnimation, 0, 1, Rate, TransitionDuration, _easing);
            }
            catch (Exception)
            {
                PositionFromAnimation(1);
            }
        }

        void SetGridLayoutOption(LayoutOptions layoutOption)
        {
            ContentGrid.HorizontalOptions = layoutOption;
            ContentGrid.VerticalOptions = layoutOption;
            HorizontalOptions = layoutOption;
            VerticalOptions = layoutOption;
        }

        void Close()
        {
            _animationCount++;

            try
            {
                // _isOpen stays true and the layout stays filled until this finished callback
                // runs, so a Toggle during the collapse calls Close once more.
                this.Animate($"Animation{_animationCount}", PositionFromAnimation, 1, 0, Rate, TransitionDuration, _easing,(double d, bool b)=> 
                {
                    _isOpen = false;
                    SetGridLayoutOption(LayoutOptions.End);
                } );
            }
            catch (Exception)
            {
                PositionFromAnimation(0);
                _isOpen = false;
                SetGridLayoutOption(LayoutOptions.End);
            }
        }

        void PositionFromAnimation(double x)
        {
            // Worked example at x = 0.5 with _maxHeight 160: the height is 80 and itemSize is 40,
            // so an item at Left 2, Top 1 gets a left margin of 80 and a top margin of 40.
            MenuPanel.HeightRequest = x * _maxHeight;
            MenuPanel.WidthRequest = (x * _maxWidth);
            OverLay.Opacity = (x * OverlayOpacity);

            var itemSize = x * ItemSize;
            foreach (var element in _elements)
            {
                ExpandableMenuItem data = element.Item1;
                element.Item2.Margin = new Thickness(itemSize * data.Left, itemSize * data.Top, 0, 0);
            }
        }

        void BackgroundGridClose_OnTapped(object sender, EventArgs e)
        {
            Close();
        }

        async void ToggleMenu_OnTapped(object sender, EventArgs e)
        {
            // The tap feedback animation finishes before the menu changes state.
            await AnimationHelper.TapButtonAnimation(MoreMenuButton);
            Toggle();
        }

        /// <summary>
        /// One menu button: a Grid with a 50-unit row for the icon above a 15-unit row for the
        /// caption.
        /// </summary>
        class ExpandableMenuItemView : Grid
        {
            public ExpandableMenuItemView(ExpandableMenuItem menuItem, ExpandableMenu menu)
            {
                RowDefinitions.Add(new RowDefinition
                {
                    Height = 50
                });
                RowDefinitions.Add(new RowDefinition
                {
                    Height = 15
                });

                var label = new Label
                {
                    Text = menuItem.Text,
                    FontSize = 10,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Puts the caption in column 0, row 1. The icon added below goes into row 0 by
                // default.
                Children.Add(label, 0, 1);

                var tabLabel = new AwesomeLabelV5
                {
                    Icon = menuItem.Icon,
                    FontSize = 30,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Children.Add(tabLabel);

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (o, e) =>  {
                    // Close only starts the collapse animation, so the item's action runs while
                    // the menu is still closing.
                    menu.Close();
                    await menuItem.ActionAsync();
                };
                GestureRecognizers.Add(tapGestureRecognizer);
            }
        }
    }
}
