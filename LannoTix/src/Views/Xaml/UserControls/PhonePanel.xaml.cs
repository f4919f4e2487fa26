/*
 * A phone-number panel lists the given numbers, one row each, and offers call, text,
 * reminder-alert and appointment-summary actions for each. Setting PhoneNumbers rebuilds the rows,
 * and each row is built with a reference back to the panel so it can read the panel's Appointment,
 * Appointments and HasAppointments. Changing any of those three reruns every row's
 * SetAppointments. When a row's alert or summary button is tapped before appointment data is
 * present but HasAppointments is true, the row stores a pending action and raises the panel's
 * LoadAppointments event. A later appointment property change then runs that action through
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Extensions;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls
{
    public partial class PhonePanel
    {
        /// <summary>
        /// Holds the rows built by the last PhoneNumbers change; null when there are no numbers.
        /// </summary>
        private List<PhoneView> _phoneViews;
        /// <summary>
        /// Raised through TriggerLoadAppointments when a row needs appointment data that is not
        /// loaded yet.
        /// </summary>
        public event EventHandler LoadAppointments;

        public static readonly BindableProperty PhoneNumbersProperty =
            BindableProperty.Create(nameof(PhoneNumbers), typeof(IEnumerable<PhoneNumber>),
                typeof(PhonePanel),
                propertyChanged: OnPhoneNumbersChanged);

        /// <summary>
        /// Appointment, Appointments and HasAppointments all share OnAppointmentsChanged, so a
        /// change to any of them refreshes every row.
        /// </summary>
        public static readonly BindableProperty AppointmentProperty =
            BindableProperty.Create(nameof(Appointment), typeof(Appointment),
                typeof(PhonePanel),
                propertyChanged: OnAppointmentsChanged);
        
        public static readonly BindableProperty AppointmentsProperty =
            BindableProperty.Create(nameof(Appointments), typeof(List<Appointment>),
                typeof(PhonePanel),
                propertyChanged: OnAppointmentsChanged);
        
        public static readonly BindableProperty HasAppointmentsProperty =
            BindableProperty.Create(nameof(HasAppointments), typeof(bool),
                typeof(PhonePanel),
                propertyChanged: OnAppointmentsChanged);

        public PhonePanel()
        {
            InitializeComponent();
        }

        public void TriggerLoadAppointments()
        {
            LoadAppointments?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<PhoneNumber> PhoneNumbers
        {
            get => (IEnumerable<PhoneNumber>)GetValue(PhoneNumbersProperty);

            set
            {
                // Returns early when the value is unchanged, so rows are not rebuilt or refreshed
                // for the same value.
                if (object.Equals(PhoneNumbers, value))
                {
                    return;
                }

                SetValue(PhoneNumbersProperty, value);
                OnPropertyChanged();
            }
        }

        public Appointment Appointment
        {
            get => (Appointment)GetValue(AppointmentProperty);

            set
            {
                if (object.Equals(Appointment, value))
                {
                    return;
                }

                SetValue(AppointmentProperty, value);
                OnPropertyChanged();
            }
        }
        
        public List<Appointment> Appointments
        {
            get => (List<Appointment>)GetValue(AppointmentsProperty);

            set
            {
                if (object.Equals(Appointments, value))
                {
                    return;
                }

                SetValue(AppointmentsProperty, value);
                OnPropertyChanged();
            }
        }
        
        public bool HasAppointments
        {
            get => (bool)GetValue(HasAppointmentsProperty);

            set
            {
                if (HasAppointments == value)
                {
                    return;
                }

                SetValue(HasAppointmentsProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A plain field with change notification, not a bindable property, so setting it fires no
        /// rebuild callback.
        /// </summary>
        public List<PhoneView> PhoneViews
        {
            get { return _phoneViews; }
            set
            {
                if (object.Equals(PhoneViews, value))
                {
                    return;
                }

                _phoneViews = value;
                OnPropertyChanged();
            }
        }

        private static void OnPhoneNumbersChanged(BindableObject bindable, object oldvalue,
            object newvalue)
        {
            var mgv = (PhonePanel)bindable;
            // The singular title is restored on every change, so a list that shrinks from several
            // numbers to one drops the plural title.
            mgv.TitleLabel.Text = "Téléphone";

            var phoneNumbers = mgv.PhoneNumbers;
            // A null or empty sequence clears the rows and shows the no-phone label instead.
            if (phoneNumbers == null || !phoneNumbers.Any())
            {
                mgv.PhoneViews = null;
                mgv.PhoneList.Children.Clear();
                mgv.NoPhoneLabel.IsVisible = true;
                return;
            }

            mgv.NoPhoneLabel.IsVisible = false;
            // Any numbers after the first one switch the title to its plural form.
            if (phoneNumbers.Count() > 1)
            {
                mgv.TitleLabel.Text = "Téléphones";
            }

            // The old rows are discarded and rebuilt from scratch rather than matched against the
            // new numbers.
            mgv.PhoneViews = new List<PhoneView>();
            mgv.PhoneList.Children.Clear();
            foreach (var phoneNumber in phoneNumbers)
            {
                // Each row reads the panel's current appointment state while it is being
                // constructed.
                var phoneView = new PhoneView(phoneNumber, mgv);
                mgv.PhoneList.Children.Add(phoneView);
                mgv.PhoneViews.Add(phoneView);
            }
        }

        private static void OnAppointmentsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var mgv = (PhonePanel)bindable;

            // Before any numbers are set there are no rows, and rows created later read the
            // appointment state themselves.
            if (mgv.PhoneViews?.Any() != true)
            {
                return;
            }

            foreach (var phoneView in mgv.PhoneViews)
            {
                phoneView.Update(mgv);
            }
        }
    }

    public partial class PhoneView
    {
        private readonly string _phoneString;
        private Appointment _appointment;
        private List<Appointment> _nextAppointments;
        private bool _hasAppointments;
        private PhonePanel _phonePanel;
        /// <summary>
        /// Pending action set by a tap that had to wait for appointments; it runs on the next
        /// SetAppointments call.
        /// </summary>
        private PhoneAction _phoneAction;

        private enum PhoneAction
        {
            None,
            Alert,
            Summary
        }

        public PhoneView(PhoneNumber phoneNumber, PhonePanel phonePanel)
        {
            InitializeComponent();
            _phoneString = phoneNumber.Phone;
            PhoneLabel.Text = _phoneString.ToWhiteSpacePhone();
            SetAppointments(phonePanel);
        }

        public void Update(PhonePanel phonePanel)
        {
            SetAppointments(phonePanel);
        }

        /// <summary>
        /// Copies the panel's appointment state into this row, sets button visibility and runs any
        /// pending action. Example: at 10:00, appointments at 9:00 Confirmed, 11:00 ToBeCancelled
        /// and 14:00 Confirmed give _nextAppointments [11:00, 14:00], and with no panel Appointment
        /// the 11:00 one becomes _appointment.
        /// </summary>
        private void SetAppointments(PhonePanel phonePanel)
        {
            var now = Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDateTimeService>().Now;
            
            _phonePanel = phonePanel;
            // Keeps only future appointments with status Confirmed, ToBeConfirmed or
            // ToBeCancelled, earliest first; stays null when the panel has no list.
            _nextAppointments = phonePanel.Appointments?.Where(x => (x.Status == AppointmentStatus.Confirmed ||
                                                        x.Status == AppointmentStatus.ToBeConfirmed ||
                                                        x.Status == AppointmentStatus.ToBeCancelled) && x.StartDateTime > now)
                .OrderBy(x => x.StartDateTime).ToList();
            _appointment = phonePanel.Appointment;
            _hasAppointments = phonePanel.HasAppointments;
            if (_appointment == null)
            {
                if (_nextAppointments?.Any() == true)
                {
                    _appointment = _nextAppointments.First();
                }
            }

            // The buttons also show when HasAppointments is true, so a tap can request loading
            // before any data exists.
            AlertButton.IsVisible = _appointment != null || _hasAppointments;
            SummaryButton.IsVisible = _nextAppointments?.Any() == true || _hasAppointments;
          
            switch (_phoneAction)
            {
                case PhoneAction.Alert:
                    if (_appointment != null)
                    {
                        ShowSendAlertView();
                    }

                    // The pending action is cleared even when the data still turns out empty, so
                    // it runs at most once.
                    _phoneAction = PhoneAction.None;
                    break;
                case PhoneAction.Summary:
                    if (_nextAppointments?.Any() == true)
                    {
                        ShowSendSummaryView();
                    }

                    _phoneAction = PhoneAction.None;
                    break;
                default:
                    // No pending action means nothing else to do.
                    return;
            }
        }

        async private void Text_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            var phoneWithoutSpace = _phoneString.ToPhone();
            Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().Text(phoneWithoutSpace, "Bonjour, c'est votre kiné.");
        }

        async private void Alert_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Without an appointment, the row waits for loaded data when HasAppointments is true;
            // otherwise it ignores the tap.
            if (_appointment == null)
            {
                if (!_hasAppointments) 
                    return;
                _phoneAction = PhoneAction.Alert;
                _phonePanel.TriggerLoadAppointments();
            }
            else
            {
                ShowSendAlertView();
            }
        }

        async private void Phone_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // On iOS the user confirms the call first; other platforms dial right away.
            if (Device.RuntimePlatform == "iOS")
            {
                var res = await NavigationService.ShowAlert("Téléphoner", $"Souhaitez vous téléphoner le {_phoneString.ToWhiteSpacePhone()}?", "Oui", "Annuler");
                if (!res)
                {
                    return;
                }
            }

            var phoneWithoutSpace = _phoneString.ToPhone();
            Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().Phone(phoneWithoutSpace);
        }

        async private void Summary_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // Same deferral as the alert button, but based on the filtered upcoming list.
            if (_nextAppointments?.Any() != true)
            {
                if (!_hasAppointments) 
                    return;
                _phoneAction = PhoneAction.Summary;
                _phonePanel.TriggerLoadAppointments();
            }
            else
            {
                ShowSendSummaryView();
            }
        }

        /// <summary>
        /// Appointments that are ToBeConfirmed or ToBeCancelled get the suggestion template; any
        /// other status gets the reminder template built for that appointment.
        /// </summary>
        void ShowSendAlertView()
        {
            string smsText;
            if (_appointment.Status == AppointmentStatus.ToBeConfirmed ||
                _appointment.Status == AppointmentStatus.ToBeCancelled)
            {
                smsText = UserSettings.Current.GetSuggestionSmsText();
            }
            else
            {
                smsText = UserSettings.Current.GetReminderSmsText(_appointment);
            }

            // SetOfficeNames is called on the appointment before its text is formatted.
            _appointment.SetOfficeNames();
            var message = SmsService.FormatSmsText(_appointment, smsText);
            var phoneWithoutSpace = _phoneString.ToPhone();
            Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().Text(phoneWithoutSpace, message);
        }

        private void ShowSendSummaryView()
        {
            var summaryText = UserSettings.Current.LastMessageSmsSummary;
            // A null or empty stored summary template falls back to a fixed one.
            if (string.IsNullOrEmpty(summaryText))
                summaryText = "%%r";

            var messageSummary = SmsService.FormatSmsText(_nextAppointments, summaryText);
            var phoneWithoutSpace = _phoneString.ToPhone();
            Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().Text(phoneWithoutSpace, messageSummary);
        }
    }
}
