/*
 * Phone book contract for adding, adding-or-updating and deleting patients as contacts, or
 * deleting all contacts.
 */
using System.Collections.Generic;
using LannoTix.Models.Db;

namespace LannoTix.Interfaces
{
  public interface IPhoneBookApi
  {
    void AddContacts(IEnumerable<Patient> patients);
    void AddOrUpdateContacts(IEnumerable<Patient> patients);
    void DeleteContacts(IEnumerable<Patient> patients);
    void DeleteAllContacts();
  }
}
