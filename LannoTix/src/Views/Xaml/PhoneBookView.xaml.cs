/*
 * Buttons on this page drive the injected phone book API with fixed sample patients. Add writes
 * four contacts, update rewrites ids 1 to 3 with changed details, delete removes a freshly built
 * id 2 patient, and delete all clears everything. Only the add path checks the SMS flag and asks
 * for contact permissions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LannoTix.Interfaces;
using LannoTix.Models.Db;
using Mobile.Core.Helpers;
using Xamarin.Essentials;
using LannoTix.Helpers;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneBookView
    {
        public PhoneBookView ()
        {
            InitializeComponent ();
        }
        
        async void AddButton_OnClicked(object sender, EventArgs e)
        {
            // When running as the SMS variant, adding is skipped before any permission prompt
            // appears.
            if (AppConfig.IsSmsApp == true)
            {
                return;
            }

            // Write permission is asked first and read second. Refusing either one stops the
            // handler, so contacts are added only when both are granted.
            if (await RequestPermission<Permissions.ContactsWrite>() == false)
            {
                return;
            }

            if (await RequestPermission<Permissions.ContactsRead>() == false)
            {
                return;
            }

            var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
            var patient1 = BuildPatient(1);
            patient1.MailAddress = "test1@mail.example";
            var list = new List<Patient>
            {
                patient1,
                BuildPatient(2),
                BuildPatient(3),
                new Patient{ Id = 4, LastName = $"Patient 1", FirstName = $"Name 1", Address = "04 rue des Lilas", PhoneNumbers = new ObservableCollection<PhoneNumber> { new PhoneNumber { Phone = "06 00 00 04 00" }, new PhoneNumber { Phone = "06 00 00 04 01" } }, MailAddress = "test4@mail.example" },
            };
            phoneBookApi.AddContacts(list);
        }
        
        /// <summary>
        /// Checks the current status first, so the user is prompted only when the permission is not
        /// already granted. Any result other than Granted counts as a refusal.
        /// </summary>
        private static async Task<bool> RequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            if (await Permissions.CheckStatusAsync<T>() == PermissionStatus.Granted)
            {
                return true;
            }

            return await Permissions.RequestAsync<T>() == PermissionStatus.Granted;
        }
        
        /// <summary>
        /// Derives two numbers from the id, using {id:00} to pad it to two digits. For example, id
        /// 2 gives 06 00 00 02 00 and 06 00 00 02 01.
        /// </summary>
        private static Patient BuildPatient(int id)
        {
            return new Patient
            {
                Id = id, 
                LastName = $"Patient {id}",
                FirstName = $"Name {id}",
                PhoneNumbers = new ObservableCollection<PhoneNumber> { new PhoneNumber { Phone = $"06 00 00 {id:00} 00" }, new PhoneNumber { Phone = $"06 00 00 {id:00} 01" } },
            };
        }
        
        /// <summary>
        /// Uses the same ids as BuildPatient, but the names get a + suffix, the address, zip code,
        /// city and mail are filled, and the phone numbers end in 10 and 11 instead.
        /// </summary>
        private static Patient UpdatePatient(int id)
        {
            return new Patient
            {
                Id = id, 
                LastName = $"Patient {id}+",
                FirstName = $"Name {id}+",
                Address = $"{id:00} rue des Lilas 1",
                Zipcode = "38000",
                City = "Grenoble",
                PhoneNumbers = new ObservableCollection<PhoneNumber> { new PhoneNumber { Phone = $"06 00 00 {id:00} 10" }, new PhoneNumber { Phone = $"06 00 00 {id:00} 11" } },
                MailAddress = $"test-{id}@mail.example"
            };
        }
        
        private void DeleteButton_OnClicked(object sender, EventArgs e)
        {
            var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
            var list = new List<Patient> { BuildPatient(2) };
            phoneBookApi.DeleteContacts(list);
        }
        
        private void DeleteAllButton_OnClicked(object sender, EventArgs e)
        {
            var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
            phoneBookApi.DeleteAllContacts();
        }
        
        private void UpdateButton_OnClicked(object sender, EventArgs e)
        {
            var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
            var list = new List<Patient> { UpdatePatient(1), UpdatePatient(2), UpdatePatient(3) };
            phoneBookApi.AddOrUpdateContacts(list);
        }
    }
}
