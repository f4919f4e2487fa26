/*
 * Keeps patients as raw contacts whose account type is the package name and whose source id is the
 * patient id. The app's contacts can then be found and removed without touching the user's own.
 * Each added patient becomes one raw contact, plus a name row and one row per phone number, all
 * tied to the new raw contact id. Updating deletes and re-adds. Deleting matches on account type
 * and source id.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using LannoTix.Interfaces;
using LannoTix.Models.Db;
using static Android.Provider.ContactsContract;

namespace LannoTix.Droid
{
    /// <summary>
    /// The patients in the phone's contacts: raw contacts of the app's account type whose source id is the patient's
    /// id, with the name and the phone numbers as their data.
    /// </summary>
    public class PhoneBookApi : IPhoneBookApi
    {
        /// <summary>
        /// The two placeholders take the account type first and the patient id second, in that
        /// order.
        /// </summary>
        private const string OfPatient = RawContacts.InterfaceConsts.AccountType + " = ? AND " + RawContacts.InterfaceConsts.SourceId + " = ?";

        private static ContentResolver Resolver => Application.Context.ContentResolver;

        private static string AccountType => Application.Context.PackageName;

        public void AddContacts(IEnumerable<Patient> patients)
        {
            foreach (var patient in patients)
            {
                // ParseId reads the new row's id from the URI that Insert returns; the data rows
                // below need it as their RawContactId.
                var id = ContentUris.ParseId(Resolver.Insert(RawContacts.ContentUri,
                    Values(RawContacts.InterfaceConsts.AccountType, AccountType, RawContacts.InterfaceConsts.SourceId, patient.Id.ToString())));
                // First name "A" and last name "B" give the display name "A B".
                Resolver.Insert(Data.ContentUri, Values(Data.InterfaceConsts.RawContactId, id.ToString(), Data.InterfaceConsts.Mimetype,
                    CommonDataKinds.StructuredName.ContentItemType, CommonDataKinds.StructuredName.DisplayName, $"{patient.FirstName} {patient.LastName}"));
                // A patient with null PhoneNumbers gets only the name row.
                foreach (var phone in patient.PhoneNumbers ?? Enumerable.Empty<PhoneNumber>())
                    Resolver.Insert(Data.ContentUri, Values(Data.InterfaceConsts.RawContactId, id.ToString(), Data.InterfaceConsts.Mimetype,
                        CommonDataKinds.Phone.ContentItemType, CommonDataKinds.Phone.Number, phone.Phone));
            }
        }

        /// <summary>A patient's contact is replaced by one made anew.</summary>
        public void AddOrUpdateContacts(IEnumerable<Patient> patients)
        {
            // The list is built once so that both steps work on the same patients, even if the
            // input can be enumerated only once.
            var list = patients.ToList();
            // Deleting first keeps a patient who is already present from getting a second contact;
            // for an absent patient it removes nothing.
            DeleteContacts(list);
            AddContacts(list);
        }

        public void DeleteContacts(IEnumerable<Patient> patients)
        {
            foreach (var patient in patients)
                Resolver.Delete(RawContacts.ContentUri, OfPatient, new[] { AccountType, patient.Id.ToString() });
        }

        /// <summary>Every contact the app made; the user's own contacts stay.</summary>
        public void DeleteAllContacts() => Resolver.Delete(RawContacts.ContentUri, RawContacts.InterfaceConsts.AccountType + " = ?", new[] { AccountType });

        private static ContentValues Values(params string[] pairs)
        {
            var values = new ContentValues();
            // Arguments alternate key and value, so the count must be even; every value goes in as
            // a string.
            for (var i = 0; i < pairs.Length; i += 2)
                values.Put(pairs[i], pairs[i + 1]);
            return values;
        }
    }
}
