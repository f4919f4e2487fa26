/*
 * Holds minimal appointment data: an identifier, a start date and time, and a physician
 * identifier.
 */
using System;

namespace LannoTix.Interfaces
{
  public interface IAppointmentSummary
  {
    int Id { get; set; }
    DateTime StartDateTime { get; set; }
    string PhysicianId { get; set; }
  }
}
