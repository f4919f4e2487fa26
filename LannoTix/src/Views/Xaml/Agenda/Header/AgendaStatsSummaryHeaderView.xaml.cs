/*
 * Shows four slot counts (available, to be confirmed, confirmed, cancelled) in a Grid header whose
 * named child elements come from the compiled XAML. Callers push all four numbers at once through
 * SetInfo. It stores them in properties that raise change notifications and also writes them
 * straight into the child elements' Text.
 */
using LannoTix.Models.Local;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda.Header
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgendaStatsSummaryHeaderView : Grid
    {
        AgendaDayModel _model;
        public AgendaStatsSummaryHeaderView()
        {
            // Must run before SetInfo, because it creates the named elements that SetInfo writes
            // to.
            InitializeComponent();
        }

        /// <summary>
        /// Each count property follows one pattern: a private setter that raises PropertyChanged
        /// only when the value really changes. Setting AvailableCount to 5 and then 5 again raises
        /// just one event.
        /// </summary>
        public int AvailableCount
        {
            get
            {
                return availableCount;
            }
            private set
            {
                if (availableCount == value)
                {
                    return;
                }

                availableCount = value;
                OnPropertyChanged("AvailableCount");
            }
        }

        public int ToBeConfirmedCount
        {
            get
            {
                return toBeConfirmedCount;
            }
            private set
            {
                if (toBeConfirmedCount == value)
                {
                    return;
                }

                toBeConfirmedCount = value;
                OnPropertyChanged("ToBeConfirmedCount");
            }
        }

        public int ConfirmedCount
        {
            get
            {
                return confirmedCount;
            }
            private set
            {
                if (confirmedCount == value)
                {
                    return;
                }

                confirmedCount = value;
                OnPropertyChanged("ConfirmedCount");
            }
        }

        public int CancelledCount
        {
            get
            {
                return cancelledCount;
            }
            private set
            {
                if (cancelledCount == value)
                {
                    return;
                }

                cancelledCount = value;
                OnPropertyChanged("CancelledCount");
            }
        }

        /// <summary>
        /// Assigns through the setters so that property listeners are notified, then writes the
        /// same values into the elements' Text directly. The text is rewritten on every call, even
        /// when a count is unchanged.
        /// </summary>
        public void SetInfo(int availableStats, int tobeConfirmed, int confirmed, int cancelled)
        {
            AvailableCount = availableStats;
            ToBeConfirmedCount = tobeConfirmed;
            ConfirmedCount = confirmed;
            CancelledCount = cancelled;

            SlotsAvailable.Text = AvailableCount.ToString();
            SlotsToConfirm.Text = ToBeConfirmedCount.ToString();
            ConfirmedSlots.Text = ConfirmedCount.ToString();
            CancelledSlots.Text = CancelledCount.ToString();
        }



        /// <summary>
        /// Backing fields start at 0, so an initial SetInfo with a zero count raises no change
        /// event for that property.
        /// </summary>
        int availableCount;
        int toBeConfirmedCount;
        int confirmedCount;
        int cancelledCount;
    }
}
