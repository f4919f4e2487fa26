/*
 * Wraps one item of type T with selection, send-status and reminder-phone state that a view can
 * bind to. Each setter ignores an unchanged value and otherwise raises a change notification under
 * the property's name. SetPhoneNumber fills ReminderPhone and HasPhone from a list of numbers, and
 * RaiseDatePropertyUpdate re-notifies SentDate without changing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Extensions;
using LannoTix.Models.Db;

namespace LannoTix.ViewModels.Appointments
{
	public class SelectionViewModel<T> : ViewModelBase
	{
		public SelectionViewModel(T info)
		{
			Info = info;
		}

		T info;
		public T Info
		{
			get
			{
				return info;
			}
			set
			{
				// Static object.Equals accepts null on either side, so a null T needs no separate
				// check.
				if (Equals(info, value))
				{
					return;
				}
				info = value;
				RaisePropertyChanged("Info");
			}
		}

		int id;
		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				if (id == value)
				{
					return;
				}
				id = value;
				RaisePropertyChanged("Id");
			}
		}

		bool isSelected;
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				if (isSelected == value)
				{
					return;
				}
				isSelected = value;
				RaisePropertyChanged("IsSelected");
			}
		}

		bool isSent;
		public bool IsSent
		{
			get
			{
				return isSent;
			}
			set
			{
				if (isSent == value)
				{
					return;
				}
				isSent = value;
				RaisePropertyChanged("IsSent");
			}
		}

		DateTime sentDate;
		public DateTime SentDate
		{
			get
			{
				return sentDate;
			}
			set
			{
				if (Equals(sentDate, value))
				{
					return;
				}
				sentDate = value;
				RaisePropertyChanged("SentDate");
			}
		}

		string reminderPhone;
		public string ReminderPhone
		{
			get
			{
				return reminderPhone;
			}
			set
			{
				if (reminderPhone == value)
				{
					return;
				}
				reminderPhone = value;
				RaisePropertyChanged("ReminderPhone");
			}
		}

		bool hasPhone;
		public bool HasPhone
		{
			get
			{
				return hasPhone;
			}
			set
			{
				if (hasPhone == value)
				{
					return;
				}
				hasPhone = value;
				RaisePropertyChanged("HasPhone");
			}
		}

		public PhoneNumber SetPhoneNumber(IEnumerable<PhoneNumber> phoneNumbers)
		{
			// Prefers the first number typed Mobile; only when none exists does it fall back to
			// the first whose Phone passes IsMobilePhone. A null list gives null.
			var phone = phoneNumbers?.FirstOrDefault(x => x.PhoneNumberType == PhoneNumberType.Mobile) ?? phoneNumbers?.FirstOrDefault(x => x.Phone.IsMobilePhone());
			// With no match, label text fills ReminderPhone, so HasPhone, not ReminderPhone, tells
			// whether a number was found.
			ReminderPhone = phone?.Phone ?? "Pas de portable trouvé";
			HasPhone = !string.IsNullOrEmpty(phone?.Phone);
			return phone;
		}

		public void RaiseDatePropertyUpdate()
		{
			// Raises the SentDate notification even when its value is unchanged, which the setter
			// would otherwise suppress.
			RaisePropertyChanged(() => SentDate);
		}
	}
}
