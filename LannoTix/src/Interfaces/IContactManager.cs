/*
 * Declares adding one contact or several contacts, with no parameters.
 */
namespace LannoTix.Interfaces
{
  public interface IContactManager
  {
    void AddContact();
    void AddContacts();
  }
}
