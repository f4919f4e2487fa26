/*
 * Provides shared state and helpers for screens that list selectable rows of T to send SMS to.
 * Derived view models fill Items, Physicians and RefreshCommand. This base supplies the calendar
 * date, the running and feedback state, and the settings, SMS log repository and device SMS
 * service resolved in the constructor. After loading rows, a derived class calls
 * ConsolidateSentDate with the stored log items to mark which rows already got a message;
 * CheckAllItems and RefreshDates then act on the current Items.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.Repositories;
using LannoTix.Services;
using LannoTix.ViewModels.Appointments;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Xamarin.Forms;

#endregion

namespace LannoTix.ViewModels.Sms
{
    public class SmsSelectionViewModel<T> : PageViewModelBase
    {
        protected readonly UserSettings UserSettings;
        protected readonly SmsLogsRepository SmsLogRepository;
        protected readonly IDeviceSmsService SmsService;
        private DateTime _date;
        private List<SelectionViewModel<T>> _items;
        private List<PickerItem<string>> _physicians;
        private Command _refreshCommand;
        private bool _isRunning;
        private string _feedBack;

        public DateTime Date
        {
            get => _date;
            set
            {
                if (Equals(_date, value)) return;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }
        public List<SelectionViewModel<T>> Items
        {
            get => _items;
            set
            {
                if (Equals(Items, value)) return;
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public List<PickerItem<string>> Physicians
        {
            get => _physicians;
            set
            {
                if (Equals(Physicians, value)) return;
                _physicians = value;
                RaisePropertyChanged(nameof(Physicians));
            }
        }

        public Command RefreshCommand
        {
            get => _refreshCommand;
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                if (_isRunning == value)
                    return;
                _isRunning = value;
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        public string FeedBack
        {
            get => _feedBack;
            set
            {
                if (string.Equals(_feedBack, value))
                    return;
                _feedBack = value;
                RaisePropertyChanged(nameof(FeedBack));
            }
        }

        /// <summary>
        /// This runs before any derived constructor body, so UserSettings, SmsLogRepository and
        /// SmsService are already set when a subclass reads them. Date starts at the current local
        /// date and time.
        /// </summary>
        protected SmsSelectionViewModel()
        {
            UserSettings = UserSettings.Current;
            Date = DateTime.Now;
            SmsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
            SmsService = MobileUnity.Resolve<IDeviceSmsService>();
        }


        /// <summary>
        /// Marks each non-null row as sent when the selector pairs it with at least one log item,
        /// and takes the latest ReminderDate among its matches. For example, matches dated the 3rd
        /// and the 5th give a SentDate of the 5th. Rows with no match keep their current IsSent and
        /// SentDate, and an empty log list leaves every row untouched.
        /// </summary>
        protected void ConsolidateSentDate(List<SelectionViewModel<T>> items, Func<SmsLogItem, SelectionViewModel<T>, bool> selector, IEnumerable<SmsLogItem> logItems)
        {
            if (!logItems.Any())
                return;
            foreach (var item in items.Where(x => x != null))
            {
                var matches = logItems.Where(x => selector.Invoke(x, item)).ToArray();
                if (!matches.Any())
                    continue;
                var latest = matches.OrderByDescending(x => x.ReminderDate).First();
                item.IsSent = true;
                item.SentDate = latest.ReminderDate;
            }
        }

        /// <summary>
        /// Sets IsSelected on every non-null row to the given value, and does nothing when Items
        /// has not been loaded.
        /// </summary>
        public void CheckAllItems(bool isChecked)
        {
            if (Items == null)
                return;
            foreach (var x in Items.Where(x => x != null))
                x.IsSelected = isChecked;
        }

        public void RefreshDates()
        {
            var defaultDatetime = new DateTime();
            // Skips the update when Items is null or when no row has a SentDate other than the
            // default DateTime. Otherwise every row raises its date notifications, not only the
            // rows marked sent.
            if (Items?.Any(x => x.SentDate != defaultDatetime) != true)
                return;
            Items.ForEach(x =>
            {
                x.RaiseDatePropertyUpdate();
            });
        }
    }
}
