/*
 * Fills the display fields of appointments (office name, office address, physician name) from the
 * current user's office and physician settings. Both entry points read
 * UserSettings.Current?.OfficePhysicians once and leave appointments untouched when it is null.
 * For each appointment they run the office lookup first and then the physician lookup. The office
 * is chosen through the physician's office relations and their date, weekday and time filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Interfaces.ViewModels;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Local;

namespace LannoTix.Extensions
{
	public static class AppointmentExtensions
	{
		/// <summary>
		/// The settings are read once for the whole batch, and the sequence is enumerated a single
		/// time.
		/// </summary>
		internal static void SetOfficeNames(this IEnumerable<Appointment> allAppointments)
		{
			var officeInfo = UserSettings.Current?.OfficePhysicians;
			if (officeInfo == null) return;

			foreach (var app in allAppointments)
			{
				SetOfficeName(app, officeInfo);
				SetPhysicianName(app, officeInfo);
			}
		}

		internal static void SetOfficeNames(this Appointment appointment)
		{
			var officeInfo = UserSettings.Current?.OfficePhysicians;
			if (officeInfo == null) return;

			SetOfficeName(appointment, officeInfo);
			SetPhysicianName(appointment, officeInfo);
		}

		private static void SetOfficeName(Appointment appointment, OfficePhysicians officeInfo)
		{
			var phyOfficeRelations = officeInfo.PhysicianOfficeRelations;
			var officesList = officeInfo.AllOffices;
			if (phyOfficeRelations == null) return;

			// Only relations of this appointment's physician count; with none, the office fields
			// keep their current values.
			var officeRelationsForPhysician = phyOfficeRelations.Where(x => x.PhysicianId == appointment.PhysicianId).ToList();
			if(!officeRelationsForPhysician.Any()) return;
			var start = appointment.StartDateTime;

			// Encodes the start time as HHMM, e.g. 14:30 gives 1430, which is compared against
			// each filter's StartInt and EndInt.
			var startInt = appointment.StartDateTime.Hour * 100 + appointment.StartDateTime.Minute;
			DayOfWeek dayOfWeek = appointment.StartDateTime.DayOfWeek;

			// One relation is used as-is and its filters are ignored. With several, the first
			// relation having any filter that matches wins. Dates are inclusive at both ends and a
			// null date means open-ended. The weekday flag must be set, and the time window is
			// half-open, so a 1400–1600 filter matches 14:00 but not 16:00. No match leaves the
			// office fields unchanged.
			var firstRelation = officeRelationsForPhysician.Count == 1
				? officeRelationsForPhysician.First()
				: officeRelationsForPhysician.FirstOrDefault(x => x.Filters.Any(y => (y.FromDate == null || y.FromDate <= start) && (y.ToDate == null || y.ToDate >= start)
				                                                                && y.IsDayFlagsSelected(dayOfWeek) && y.StartInt <= startInt && y.EndInt > startInt));
			
			if (firstRelation == null) return;
			var office = officesList?.FirstOrDefault(x => x.Id == firstRelation.OfficeId);
			if (office == null) return;
			appointment.OfficeName = office.Name;
			// Produces "Address, Zipcode City"; a null part shows as an empty gap rather than
			// failing.
			appointment.OfficeAddress = $"{office.Address}, {office.Zipcode} {office.City}";
		}

		/// <summary>
		/// Accepts any IHavePhysicianName. The name is written as "LastName FirstName", and an
		/// unknown PhysicianId leaves the existing value.
		/// </summary>
		private static void SetPhysicianName(IHavePhysicianName appointment, OfficePhysicians officeInfo)
		{
			var pt = officeInfo.Physicians.FirstOrDefault(x => x.Id == appointment.PhysicianId);
			if (pt == null) return;
			appointment.PhysicianName = $"{pt.LastName} {pt.FirstName}";
		}
	}
}
