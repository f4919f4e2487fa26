/*
 * A navigation arrow whose constructor flag picks a forward or backward icon. A tap raises Tapped
 * with that same flag, which tells the listener the direction.
 */
using LannoTix.Helpers;
using Mobile.Core.Extensions;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Models;
using LannoTix.Models.Ui;
using LannoTix.Views.UserControls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    public partial class DateInfoAdd : ContentView
    {
        public delegate void TappedHandler (bool next);
        public event TappedHandler Tapped;
        public DateInfoAdd(bool isNext)
        {
            IsNext = isNext;
            InitializeComponent();
            // IconText exists only after InitializeComponent, so the icon is set here.
            IconText.Icon = (AwesomeCharV5)(IsNext ?  App.Icons.Forward : App.Icons.Backward);
        }

        public bool IsNext { get; }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            Tapped?.Invoke(IsNext);
        }
    }
}
