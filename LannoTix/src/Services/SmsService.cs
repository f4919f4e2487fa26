/*
 * Picks appointments that need an SMS reminder and sends them from the device, logging each batch
 * and each message. AppointmentsToRemind derives a one-day window from the trigger and reads
 * appointments from either the local database or the office web service. It drops those already
 * holding a reminder log unless told to keep them, then sorts by physician and start time.
 * SendBulkSmsReminder may trim the list to the batch size, saves a bulk log and checks the device
 * before SendBulkSms sends one message per appointment with a pause between sends. The
 * FormatSmsText overloads fill template placeholders, and SmsSentProgress reports "n/total" as
 * each appointment is handled.
 */
using LannoTix.Views.Xaml.Reminders;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Mobile.Core.Extensions;
using LannoTix.Repositories;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Extensions;
using Mobile.Core.Helpers;
using LannoTix.DataAccessLayer;
using LannoTix.Helpers;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using Plugin.Messaging;

namespace LannoTix.Services
{
	public static class SmsService
    {
	    /// <summary>
	    /// Raised with a null sender. Because the event is static, handlers stay attached until
	    /// they are removed.
	    /// </summary>
	    public static event EventHandler<string> SmsSentProgress;

		public static async Task<IList<Appointment>> AppointmentsToRemindFromService()
		{
			var settings = UserSettings.Current;

			// Passes false for includeRemindedAppointment, so this path never returns appointments
			// that already have a reminder.
			var appointments = await AppointmentsToRemind(settings.MobileSmsTrigger, false, settings.SmsIncludeToBeConfirmed, settings.SendOfficeReminder, settings.SmsExcludeHome);

			return appointments;
		}

		public static async Task<IList<Appointment>> AppointmentsToRemind(MobileSmsTrigger trigger, bool includeRemindedAppointment, bool includeToBeConfirmed, bool sendForOffice, bool excludeHome)
		{
			var startDate = GetStartDate(trigger);
			// The window is one day long from startDate. For example, LaunchThe2DaysBeforeAt19 run
			// on any day covers the day after tomorrow from midnight to the next midnight.
			var endDate = startDate.AddDays(1);

			IEnumerable<Appointment> appointments;

			if (sendForOffice)
			{
				appointments = await GetAppointmentsForOffice(trigger, includeRemindedAppointment, includeToBeConfirmed, startDate, endDate);
			}
			else
			{
				appointments = await GetLocalAppointments(includeRemindedAppointment, includeToBeConfirmed, startDate, endDate);
			}

			// Applied after either source, so home appointments are dropped from office and local
			// lists alike.
			if (excludeHome)
			{
				appointments = appointments.Where(x => !x.IsAtHome);
			}

			// ToList runs the deferred filters once, so callers get a fixed, physician-then-time
			// ordered list.
			return appointments.OrderBy(x => x.PhysicianId).ThenBy(x => x.StartDateTime).ToList();
		}

		public static DateTime GetStartDate(MobileSmsTrigger trigger)
		{
            // Both day-before triggers give tomorrow at midnight. Today keeps the current time of
            // day, so its window runs from now to the same time tomorrow and leaves out earlier
            // appointments today. Any other trigger throws.
            switch (trigger)
			{
				case MobileSmsTrigger.LaunchTheDayBeforeAt19:
				case MobileSmsTrigger.LaunchTheDayBeforeFrom8:
					return DateTime.Now.Date.AddDays(1);
				case MobileSmsTrigger.LaunchThe2DaysBeforeAt19:
					return DateTime.Now.Date.AddDays(2);
				case MobileSmsTrigger.Today:
					return DateTime.Now;
				default:
					throw new ArgumentOutOfRangeException(nameof(trigger), trigger, null);
			}
		}

		public static async Task<bool> AskPermissions()
		{
			// Both permissions are requested before either is checked, so both prompts appear even
			// if the first is refused.
			var hasPhoneStatePermission = await MobileUnity.Resolve<IDeviceSmsService>().RequestPhoneStatePermission();

			var permissionsSms = await NavigationService.RequestPermission<Plugin.Permissions.SmsPermission>(Plugin.Permissions.Abstractions.Permission.Sms);
			if (permissionsSms && hasPhoneStatePermission)
			{
				return true;
			}

			await NavigationService.ShowAlert("Autorisation requise",
				"Vous devez autoriser l'application à envoyer des SMS.", "Ok");
			return false;
		}

		private static async Task<IEnumerable<Appointment>> GetLocalAppointments(bool includeRemindedAppointment, bool includeToBeConfirmed, DateTime minDate, DateTime maxDate)
		{
			// Keeps appointments that fall in the window and are Confirmed, or ToBeConfirmed when
			// includeToBeConfirmed is set. They must also not be private and must not be already
			// reminded unless includeRemindedAppointment is set. Both ends of the window are
			// inclusive.
			var appointments = await DbAccessor.Current.GetAllAsync<Appointment>(x => x.StartDateTime >= minDate && x.StartDateTime <= maxDate
																				   && (x.Status == AppointmentStatus.Confirmed || includeToBeConfirmed && x.Status == AppointmentStatus.ToBeConfirmed)
																				   && !x.IsPrivate
			                                                                       && (!x.HasSentReminder || includeRemindedAppointment));
			// A second pass against the reminder logs also catches appointments whose
			// HasSentReminder flag is unset but which already have a logged reminder.
			appointments = await ExcludeRemindedAppointments(includeRemindedAppointment, minDate, maxDate, appointments.ToList());

			foreach (var appointment in appointments)
			{
				// Loads a phone number onto each kept appointment, using the non-office lookup.
				await appointment.SetPhoneNumber(false);
			}

			return appointments;
		}

		private static async Task<IEnumerable<Appointment>> GetAppointmentsForOffice(MobileSmsTrigger trigger, bool includeRemindedAppointment, bool includeToBeConfirmed, DateTime minDate, DateTime maxDate)
		{
			var service = MobileUnity.Resolve<IAppointmentWebService>();
			var smsForOffice = await service.SmsForOffice(trigger, includeToBeConfirmed);
			// A failed call yields an empty list, so nothing is sent and the service error is not
			// passed on from here.
			if (!service.IsSuccess)
			{
				return new List<Appointment>();
			}

			var appointments = await smsForOffice.ToAppointments();
			appointments = await ExcludeRemindedAppointments(includeRemindedAppointment, minDate, maxDate, appointments);

			return appointments.OrderBy(x => x.PhysicianId).ThenBy(x => x.StartDateTime);
		}


		/// <summary>
		/// Each appointment is matched by Id against reminder logs in the window. An appointment
		/// without a log is always kept. One with a log is kept only when
		/// includeRemindedAppointment is true, and in every case it gets HasSentReminder set. The
		/// lookup is a linear scan per appointment.
		/// </summary>
		private static async Task<List<Appointment>> ExcludeRemindedAppointments(bool includeRemindedAppointment, DateTime minDate, DateTime maxDate, List<Appointment> officeAppointments)
		{
			var cleanList = new List<Appointment>();
			var repo = MobileUnity.Resolve<SmsLogsRepository>();
			var remindedLogs = await repo.SmsLogItems(minDate, maxDate, SmsType.Reminder);
			foreach (var officeAppointment in officeAppointments)
			{
				var log = remindedLogs.FirstOrDefault(x => x.AppointmentId == officeAppointment.Id);
				if (log == null || includeRemindedAppointment)
				{
					cleanList.Add(officeAppointment);
				}

				if (log != null)
				{
					officeAppointment.HasSentReminder = true;
				}
			}

			return cleanList;
		}

		public static async Task<SmsBulkLog> SendBulkSmsReminder(IList<Appointment> appointments, bool isForOffice, bool isManual, MobileSmsTrigger trigger, string text = null)
		{
			var now = DateTime.Now;
			var settings = UserSettings.Current;
			// Trims only when splitting is on, the length is positive and smaller than the list,
			// and the send is not manual. For example, a length of 20 with 50 appointments keeps
			// 20.
			if (settings.SplitSmsBulk && settings.SmsBulkLength > 0 && settings.SmsBulkLength < appointments.Count && !isManual)
			{
				if (settings.SendOfficeReminder)
				{
					var simMapping = settings.SmsSimMapping;
					// Drops physicians whose SIM is mapped to -1, the same rule SendBulkSms uses
					// to skip them. Physicians with no mapping entry stay, since a null SimNb is
					// not -1. The earliest appointments are kept.
					appointments = appointments.Where(x => 
																simMapping?.FirstOrDefault(y => y.ApplicationUserId == x.PhysicianId)?.SimNb != -1)
						.OrderBy(x => x.StartDateTime)
						.Take(settings.SmsBulkLength)
						.ToList();
				}
				else
				{
					// Takes the first N in incoming physician-then-time order, then sorts only
					// those by start time.
					appointments = appointments.Take(settings.SmsBulkLength).OrderBy(x => x.StartDateTime).ToList();
				}
			}

			var smsBulkLog = new SmsBulkLog
			{
				AppointmentCount = appointments.Count,
				Date = now.ToUnspecified(),
				IsForOffice = isForOffice,
				Type = SmsType.Reminder,
				IsManual = isManual,
				CalendarDate = GetStartDate(trigger)
			};

			var smsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
			var stackTrace = string.Empty;
			try
			{
				// Saved before any check, so every attempt leaves a record. The finally block
				// updates this same record whether the method returns early, completes or throws.
				await smsLogRepository.Add(smsBulkLog);

				if (!appointments.Any())
				{
					smsBulkLog.Message = "Pas de rendez-vous trouvé";
					return smsBulkLog;
				}

				var smsService = MobileUnity.Resolve<IDeviceSmsService>();
				if (!smsService.CanSendSms())
				{
					smsBulkLog.Message = "Cet appareil ne semble pas pouvoir envoyer de SMS.";
					return smsBulkLog;
				}

				if (!smsService.HasReadPhoneStatePermission())
				{
					smsBulkLog.Message = "Vous devez autoriser l'application à lire l'état du téléphone";
					return smsBulkLog;
				}

				// SMS permission is checked through the permissions plugin, while phone-state
				// permission goes through the device service.
				if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.SmsPermission>() != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
				{
					smsBulkLog.Message = "Vous devez autoriser l'application à envoyer des SMS";
					return smsBulkLog;
				}

				if (smsService.IsAirPlaneOn())
				{
					smsBulkLog.Message = "Votre appareil est en mode avion.";
					return smsBulkLog;
				}

				if (!smsService.HasSignal())
				{
					smsBulkLog.Message = "Le signal est trop faible pour envoyer les SMS.";
					return smsBulkLog;
				}

				await SendBulkSms(appointments, now, smsBulkLog, smsService, text);
			}
			catch (Exception e)
			{
				// The exception is not rethrown, so the caller always receives the bulk log with
				// the reason in Message.
				smsBulkLog.Message = "Exception : " + e.Message;
				stackTrace = e.StackTrace;
			}
			finally
			{
				// The record is updated before the stack trace is appended. The stored message
				// lacks the trace, but the copy sent to SmsTraceService includes it.
				await smsLogRepository.Update(smsBulkLog);
                smsBulkLog.Message += stackTrace;
                await SmsTraceService.Send(smsBulkLog);
			}

			return smsBulkLog;
		}

		private static async Task SendBulkSms(IList<Appointment> appointments, DateTime now, SmsBulkLog smsBulkLog, IDeviceSmsService deviceSmsService, string smsText)
		{
			var smsSent = 0;
			var phoneNotFoundCount = 0;
			var settings = UserSettings.Current;
			// Converts seconds to milliseconds with a floor of one second. A setting of 0 or a
			// negative value gives 1000 ms, and 3 gives 3000 ms.
			var delay = Math.Max(1, settings.DelayBetweenSms) * 1000;
			var smsLogRepository = MobileUnity.Resolve<SmsLogsRepository>();
			// Only office mode uses a mapping. Otherwise simNb stays null and the default SIM is
			// used.
			List<SmsSimMapping> simMapping = null;
			if (settings.SendOfficeReminder)
			{
				simMapping = settings.SmsSimMapping;
			}

			// Done before the loop so office names are available for the %%c placeholder.
			appointments.SetOfficeNames();
			for (int i = 0; i < appointments.Count; i++)
			{
				var appointment = appointments[i];

				SmsSentProgress?.Invoke(null, $"{i + 1}/{appointments.Count}");

				int? simNb = simMapping?.FirstOrDefault(x => x.ApplicationUserId == appointment.PhysicianId)?.SimNb;
				// A SIM number of -1 skips the appointment completely, with no log item, no
				// counter change and no database update.
				if (simNb == -1)
				{
					continue;
				}

				// ReminderPhone takes priority. Otherwise SetPhoneNumber is called with the office
				// flag and its result's Phone is used.
				var phone = !string.IsNullOrEmpty(appointment.ReminderPhone) ? appointment.ReminderPhone : (await appointment.SetPhoneNumber(smsBulkLog.IsForOffice))?.Phone;

				var smsLogItem = new SmsLogItem(now, smsBulkLog, appointment, phone) { SmsType = SmsType.Reminder };

				// A missing or non-mobile number is logged as a failure without attempting a send.
				if (phone == null || !phone.IsMobilePhone())
				{
					smsLogItem.IsSuccess = false;
					smsLogItem.ErrorMessage = "Pas de téléphone portable trouvé";
					phoneNotFoundCount++;
				}
				else
				{
					smsLogItem.IsSuccess = true;
					appointment.HasSentReminder = true;
					appointment.ReminderDate = now;

					var text = FormatSmsTextByStatus(appointment, smsText);
					
					Exception exception = null;
                    try
					{
						// A null simNb compares false here, so unmapped physicians use the default
						// SIM.
						if (simNb >= 0)
						{
							deviceSmsService.SendSms(phone.ToPhone(), text, simNb.Value);
						}
						else
						{
							deviceSmsService.SendSms(phone.ToPhone(), text);
						}

						smsSent++;
						// Pauses only after a successful send that is not the last, so no delay
						// follows the final message.
						if (i < appointments.Count - 1)
						{
							await Task.Delay(delay);
						}
					}
					catch (Exception e)
					{
                        exception = e;
                        smsLogItem.IsSuccess = false;
						smsLogItem.ErrorMessage = "Erreur sms " + e.Message;
						// Send failures share the phoneNotFoundCount counter, so the final message
						// counts them as patients without a mobile number.
						phoneNotFoundCount++;
					}

                    if (exception != null)
					{
						await LogHelper.ReportErrorOrSave(exception);
					}
				}

				smsLogItem.Subject = appointment.Subject;
				smsLogItem.Status = appointment.Status;
				smsLogItem.StartDateTime = appointment.StartDateTime;
				// Office appointments come from the web service and are only logged. Local ones
				// are written back to keep HasSentReminder and ReminderDate.
				if (smsBulkLog.IsForOffice)
				{
					smsLogItem.PhysicianName = appointment.PhysicianName;
					smsLogItem.IsOffice = true;
				}
				else
				{
					await DbAccessor.Current.UpdateAsync(appointment);
				}

				await smsLogRepository.Add(smsLogItem);
			}

			// A count of 3 gives the plural message with "3", and a count of 1 gives the singular
			// message. Either replaces any earlier Message.
			if (phoneNotFoundCount > 0)
			{
				smsBulkLog.HasError = true;
				smsBulkLog.Message = phoneNotFoundCount > 1 ? $"{phoneNotFoundCount} patients n'ont pas de téléphone portable enregistré." : "Un patient n'a pas de téléphone portable enregistré.";
			}

			// Counts only sends that returned without an exception.
			smsBulkLog.SmsSent = smsSent;
		}

		private static string FormatSmsTextByStatus(Appointment appointment, string templateText)
		{
			// With no template, ToBeConfirmed and ToBeCancelled appointments get the suggestion
			// text and all others get the reminder text built for that appointment. A given
			// template is used unchanged for every status.
			if (string.IsNullOrEmpty(templateText))
				if (appointment.Status == AppointmentStatus.ToBeConfirmed || appointment.Status == AppointmentStatus.ToBeCancelled)
				{
					templateText = UserSettings.Current.GetSuggestionSmsText();
				}
				else
				{
					templateText = UserSettings.Current.GetReminderSmsText(appointment);
				}

			return FormatSmsText(appointment, templateText);
		}

		/// <summary>
		/// Builds one line per appointment in start-time order, capped at 14. For example, 20
		/// appointments give 14 lines plus a line noting 6 more. The list replaces %%r when the
		/// message contains it and is appended otherwise. Dates are formatted with the current
		/// culture.
		/// </summary>
		public static string FormatSmsText(IEnumerable<IAppointmentSummary> appointmentSummaries, string message)
		{
			// Holds the whole sorted sequence, which is lazily evaluated and enumerated again by
			// Take and the foreach.
			var firstAppointment = appointmentSummaries.OrderBy(x => x.StartDateTime);
			string formattedReminder = "\n";

			const int maxListedAppointments = 14;
			int count = appointmentSummaries.Count();

			IEnumerable<IAppointmentSummary> listedAppointments = firstAppointment;
			if (count > maxListedAppointments)
			{
				listedAppointments = firstAppointment.Take(maxListedAppointments);
			}

			foreach (var item in listedAppointments)
			{
				formattedReminder += item.StartDateTime.ToString("dddd d MMM à H:mm") + "\n";
			}

			if (count > maxListedAppointments)
			{
				formattedReminder += $"encore {count - maxListedAppointments} à suivre...\n";
			}

			string sms;
			if (!string.IsNullOrEmpty(message) && message.Contains("%%r"))
			{
				sms = message.Replace("%%r", formattedReminder);
			}
			else
			{
				sms = message + formattedReminder;
			}

			return sms;
		}

		/// <summary>
		/// Formats with French culture, so 14:05 becomes "14h05" for %%h and the same time ends
		/// %%d. %%c and %%p are replaced only when the original template contains them.
		/// </summary>
		public static string FormatSmsText(this Appointment appointment, string initialText)
		{
			var date = appointment.StartDateTime.ToString("dddd d MMMM à H\\hmm", new CultureInfo("FR-fr"));
			var time = appointment.StartDateTime.ToString(@"H\hmm", new CultureInfo("FR-fr"));

			var text = initialText.Replace("%%d", date);
			text = text.Replace("%%h", time);

			if (initialText.Contains("%%c"))
			{
				text = text.Replace("%%c", appointment.OfficeName);
			}

			if (initialText.Contains("%%p"))
			{
				text = text.Replace("%%p", appointment.PhysicianName);
			}

			return text;
		}
	}
}
