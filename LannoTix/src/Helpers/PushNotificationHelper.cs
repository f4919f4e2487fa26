/*
 * Maps a push notification payload to the page that should open, or null when there is none. For
 * appointment and patient redirections it looks in local data first. If nothing is found and the
 * device is online, it refreshes the appointment repository and tries once more. The reminder page
 * is returned only in the SMS build, and any other redirection yields null.
 */
using System.Threading.Tasks;
using LannoTix.Models;
using LannoTix.Models.Api.Push;
using LannoTix.Repositories;
using LannoTix.Views.Xaml.AppointmentViews;
using LannoTix.Views.Xaml.PatientViews;
using LannoTix.Views.Xaml.Reminders;
using Mobile.Core.Helpers;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace LannoTix.Helpers
{
	public class PushNotificationHelper
	{
		public static async Task<Page> GetPageToOpen(PushNotificationDataModel pushData)
		{
			Page page;
			switch (pushData.NotificationRedirection)
			{
				case NotificationRedirection.Appointment:
				
					// A missing or zero id returns null without any lookup or refresh.
					if (!pushData.AppointmentId.HasValue || pushData.AppointmentId == 0)
						return null;

					var appointmentId = pushData.AppointmentId.Value;
					page = await AppointmentPage(appointmentId);
					if (page != null)
						return page;
					
					// Offline, a local miss ends here, since the refresh would need the network.
					if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
						return null;
					
					// After the refresh the same lookup is retried once; a second miss returns
					// null.
					await MobileUnity.Resolve<AppointmentRepository>().Refresh();
					return await AppointmentPage(appointmentId);
				
				
				// All three patient redirections share one lookup, and the redirection value is
				// passed on so the patient view can open on the matching tab.
				case NotificationRedirection.Patient:
				case NotificationRedirection.PatientAppoitments:
				case NotificationRedirection.PatientNotifications:
					if (!pushData.PatientId.HasValue || pushData.PatientId == 0)
						return null;

					var patientId = pushData.PatientId.Value;
					page = await PatientPage(patientId, pushData.NotificationRedirection);
					if (page != null)
						return page;
					
					if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
						return null;
					
					// The appointment repository is refreshed here too, and then the patient
					// lookup is retried.
					await MobileUnity.Resolve<AppointmentRepository>().Refresh();
					return await PatientPage(patientId, pushData.NotificationRedirection);
				
				case NotificationRedirection.SmsReminder:
					if (AppConfig.IsSmsApp)
						return new SendRemindersView();
					// Outside the SMS build this falls through to the shared null result.
					break;
			}
			
			return null;
		}

		private static async Task<Page> AppointmentPage(int appointmentId)
		{
			var appointment = await MobileUnity
				.Resolve<AppointmentRepository>()
				.One(appointmentId);
			
			if (appointment == null)
				return null;
			
			// An appointment with no patient id passes 0 as the patient id.
			return new AppointmentTabbedView(appointmentId, appointment.PatientId.GetValueOrDefault(), false);
		}

		private static async Task<Page> PatientPage(int patientId, NotificationRedirection destination)
		{
			var relation = await MobileUnity
				.Resolve<PatientRepository>()
				.One(patientId);
			
			// A missing relation or a relation without a patient counts as not found, which lets
			// the caller try a refresh.
			if (relation?.Patient == null)
				return null;
			
			var patient = relation.Patient;
			return new PatientTabbedView(patientId, patient.LastName, patient.FirstName, destination);
		}
	}
}
