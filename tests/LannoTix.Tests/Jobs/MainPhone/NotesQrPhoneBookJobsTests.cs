/*
 * Tests for the notes, QR code and phone-book jobs of the main phone program, driven through its
 * screen after MainPhone.SignIn. The server's state is checked with Held. When a test needs a
 * patient, it posts the patient to the server before signing in, so the app's pickers and contact
 * sync see it. One test calls a notes view model directly, to reach a case the screens do not
 * offer.
 */
using System;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Tests.Support;
using LannoTix.ViewModels.Notes;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>Notes, QR codes, phone-book sync.</summary>
    public class NotesQrPhoneBookJobsTests
    {
        [Fact]
        public async Task ANewNoteIsSavedOnTheServerListedInMyNotesEditedThenDeletedAfterTheConfirmation()
        {
            await using var server = await MainPhone.SignIn();
            Screen.Tap("Nouvelle note");
            Screen.Type("InnerEditor", "Rappeler la mutuelle");
            Screen.Tap("Ajouter");
            // The note must be on the server as soon as it is added, before any list is opened.
            Assert.Contains("Rappeler la mutuelle", await server.Held("Note"));

            Screen.Tap("Notes");
            Screen.Tap("Mes notes");
            // My notes lists each note under its date in dd/MM/yyyy form, so this opens today's
            // note.
            Screen.Tap(DateTime.Today.ToString("dd/MM/yyyy"));
            Screen.Type("InnerEditor", "Rappeler la mutuelle lundi");
            Screen.Tap("Mettre à jour");
            Assert.Contains("Rappeler la mutuelle lundi", Screen.Show());
            // The edit must show in the list and also reach the server.
            Assert.Contains("Rappeler la mutuelle lundi", await server.Held("Note"));

            Screen.Tap("TrashAlt");
            // The deletion goes ahead only once the confirmation dialog is answered "Oui".
            Screen.Answer("Oui");
            Assert.Contains("La note a bien été supprimée", Screen.Show());
            Assert.Contains("\"id\":true", await server.Held("Note"));
        }

        [Fact]
        public async Task ANoteForAPatientIsListedUnderThePatientsNotesWithTheirName()
        {
            await using var server = await TestServer.StartAsync();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Dupont", FirstName = "Léa" }, new PhysicianPatientRelation()));
            // SignIn runs after the post, so "Choisir" lists Dupont at row [0].
            MainPhone.SignIn(server);
            Screen.Tap("Nouvelle note");
            Screen.Tap("Choisir");
            Screen.Tap("[0]");
            Screen.Type("InnerEditor", "Envoyer l'ordonnance");
            Screen.Tap("Ajouter");

            Screen.Tap("Notes");
            Screen.Tap("Des patients");
            // The patient's notes view must hold exactly this note, with the patient's name built
            // as last name then first name.
            Assert.Equal("Dupont Léa", Assert.Single(MainPhone.Vm<NotesViewModel>().Notes).PatientName);
        }

        [Fact]
        public async Task ANoteNeverSavedCannotBeDeleted()
        {
            await using var server = await MainPhone.SignIn();
            // This view model is built directly and was never saved, so it holds no note to
            // delete.
            var note = new CreateOrUpdateNoteViewModel();
            Assert.False(await note.Delete());
            // The message box is filled by work queued for the main thread, so the queue is run
            // before the message is read.
            HeadlessPlatform.RunUntilIdle();
            Assert.Equal("Cette note n'a pas encore été créée.", note.MessageBox.Message);
        }

        [Fact]
        public async Task TheQrCodesPageShowsTheOfficeBookingLink()
        {
            await using var server = await MainPhone.SignIn();
            Screen.Tap("QR Codes");
            var page = Screen.Show();
            Assert.Contains("Cabinet : Cabinet des Tilleuls", page);
            Assert.Contains("https://booking.example/cab/1", page);
        }

        [Fact]
        public async Task ThePatientsGoToThePhoneContactsWhenTheUserAllowsItAndLeaveThemOnRequest()
        {
            await using var server = await TestServer.StartAsync();
            await server.Post("Patient", new PatientEditModelApi(new Patient { LastName = "Dupont", FirstName = "Léa", PhoneNumbers = new() { new PhoneNumber { Phone = "0612345678" } } },
                new PhysicianPatientRelation()));
            // toHome false keeps the first-run settings, which hold the contact menu item.
            MainPhone.SignIn(server, toHome: false);
            Screen.Tap("ContactMenuItem");
            // The contact sync mode is switched from "Aucune" to "Manuelle" before any sync is
            // requested.
            Screen.Pick("Aucune", "Manuelle");
            // Both contact permissions are granted before the tap, so the sync is not turned down.
            Phone.SetPermission("WRITE_CONTACTS", true);
            Phone.SetPermission("READ_CONTACTS", true);
            Screen.Tap("Ajouter/Mettre à jour les contacts");
            // Phone contacts are listed as first name, last name, then the number.
            Assert.Contains(Contacts.List(), c => c.StartsWith("Léa Dupont: 06"));

            Screen.Tap("Supprimer les contacts");
            Assert.DoesNotContain(Contacts.List(), c => c.StartsWith("Léa Dupont"));
        }
    }
}
