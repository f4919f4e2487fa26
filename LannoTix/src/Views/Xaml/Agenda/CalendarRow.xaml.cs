/*
 * A BoxView that places itself in the Grid row and column given by its AgendaSlotInfo and, when
 * tapped, raises Tapped with the original sender and that same slot info.
 */
using System;
using LannoTix.Models.Agenda;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarRow : BoxView
    {
        readonly AgendaSlotInfo _slotInfo;
        
        public event EventHandler<AgendaSlotInfo> Tapped;
        public CalendarRow(AgendaSlotInfo slotInfo)
        {
            _slotInfo = slotInfo;
            InitializeComponent();

            Grid.SetRow(this, slotInfo.Row);
            Grid.SetColumn(this, slotInfo.Column);
        }
        
        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            Tapped?.Invoke(sender, _slotInfo);
        }
    }
}
