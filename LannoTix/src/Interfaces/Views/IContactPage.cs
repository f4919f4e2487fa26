/*
 * Lets a contact page be switched to one ContactType: idea, bug or contact.
 */
using LannoTix.Models.Api;

namespace LannoTix.Interfaces.Views
{
    public interface IContactPage
    {
        void SetType(ContactType type);
    }
}
