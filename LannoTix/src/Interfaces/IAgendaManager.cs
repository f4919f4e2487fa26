/*
 * Declares operations to delete, create, and create-or-update an appointment store from
 * appointments.
 */
using System.Collections.Generic;
using LannoTix.Models;

namespace LannoTix.Interfaces
{
  public interface IAgendaManager
  {
    void DeleteStoreAsync();
    void CreateStoreAsync();
    void CreateOrUpdateStoreAsync(IEnumerable<Appointment> appointments);
  }
}
