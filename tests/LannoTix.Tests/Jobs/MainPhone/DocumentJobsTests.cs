/*
 * Exercises the main phone's document screens against a running test server. A document is seeded
 * with PostFile, the phone signs in through MainPhone.SignIn, and each test navigates by tapping
 * labels. It then checks either the rendered screen or what the server holds via Held. The cases
 * cover downloading everything, refreshing by pull, deleting after a warning, renaming, and adding
 * a picked attachment that is either sent at once or queued and sent later. PickFile prepares the
 * file and the read permission that the picker hands over next.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Interfaces;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using LannoTix.ViewModels.Documents;
using Mobile.Core.Helpers;
using Xamarin.Essentials;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>Documents (browse, download, edit, delete), adding a document and the upload queue.</summary>
    public class DocumentJobsTests
    {
        [Fact]
        public async Task MyDocumentsListsTheServersDocumentAndDownloadsItToThePhone()
        {
            await using var server = await TestServer.StartAsync();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            MainPhone.SignIn(server);
            Screen.Tap("Documents");
            Screen.Back();
            Assert.Contains("Bilan initial", Screen.Show());

            Screen.Tap("Tout télécharger");
            // Storage permission is granted only after the download is requested, so the download
            // proceeds on the permission answer.
            Phone.SetPermission("WRITE_EXTERNAL_STORAGE", true);
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            // One file was seeded, so exactly one download entry is expected, and its final path
            // must hold the uploaded content unchanged.
            var download = Assert.Single(MobileUnity.Resolve<IDownloadService>().ProgressList());
            Assert.Equal(DownloadStatus.Successful, download.DownloadStatus);
            Assert.Equal("%PDF-1.4 bilan", File.ReadAllText(download.FinalPath));
        }

        [Fact]
        public async Task ADocumentAddedOnTheServerWhileTheListIsOpenAppearsWhenTheListIsPulled()
        {
            await using var server = await MainPhone.SignIn();
            Screen.Tap("Documents");
            Screen.Back();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            // The open list does not reload when the server changes; only the pull below brings
            // the new document in.
            Assert.DoesNotContain("Bilan initial", Screen.Show());

            Screen.Pull(null);

            Assert.Contains("Bilan initial", Screen.Show());
        }

        [Fact]
        public async Task ADocumentDeletedFromTheAccountAfterTheWarningIsDeletedOnTheServer()
        {
            await using var server = await TestServer.StartAsync();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            MainPhone.SignIn(server);
            Screen.Tap("Documents");
            Screen.Back();
            // The icon label is found by its type name; tapping it opens the actions that hold
            // Supprimer.
            Screen.Tap("AwesomeLabelV5");
            Screen.Tap("Supprimer");
            Assert.Contains("Alert: Suppression", Screen.Show());
            Screen.Answer("Continuer");
            Assert.Contains("\"id\":true", await server.Held("Document"));
        }

        [Fact]
        public async Task ADocumentsNewTitleIsSavedOnTheServer()
        {
            await using var server = await TestServer.StartAsync();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            MainPhone.SignIn(server);
            Screen.Tap("Documents");
            Screen.Back();
            Screen.Tap("Bilan initial");
            Screen.Tap("Modifier");
            Screen.Type("Bilan initial", "Bilan final");
            Screen.Tap("Mettre à jour");
            Assert.Contains("Bilan final", await server.Held("Document"));
        }

        [Fact]
        public async Task ADocumentSentLaterWaitsInTheQueueUntilSentFromIt()
        {
            await using var server = await MainPhone.SignIn();
            PickFile();
            Screen.Tap("Nouveau document");
            Screen.Tap("Ajouter une pièce jointe");
            Screen.Tap("Envoyer plus tard");
            Assert.Contains("ordonnance.pdf | Statut : En attente.", Screen.Show());
            // An empty JSON array proves the queued document has not reached the server yet.
            Assert.Equal("[]", await server.Held("Document"));

            // The queue's send control is tapped by its icon name, and the one-second wait lets
            // the upload complete before the server is read.
            Screen.Tap("PlaneDeparture");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            Assert.Contains("ordonnance.pdf", await server.Held("Document"));
        }

        [Fact]
        public async Task APickedAttachmentSentFromNewDocumentReachesTheServer()
        {
            await using var server = await MainPhone.SignIn();
            PickFile();
            Screen.Tap("Nouveau document");
            Screen.Tap("Ajouter une pièce jointe");
            // The title is set on the top page's view model through Vm instead of being typed,
            // then Envoyer uploads it with the attachment.
            MainPhone.Vm<NewDocumentViewModel>().DocumentInfo.Title = "Ordonnance";
            Screen.Tap("Envoyer");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            Assert.Contains("Ordonnance", await server.Held("Document"));
        }

        /// <summary>The file the phone's picker gives next.</summary>
        private static void PickFile()
        {
            // A fresh temporary folder per call keeps the file name fixed without clashing with
            // files from other tests.
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ordonnance.pdf");
            File.WriteAllText(file, "%PDF-1.4 ordonnance");
            MediaPicker.NextFile = file;
            // Read permission is granted ahead, so picking the file is not held up by a permission
            // request.
            Phone.SetPermission("READ_EXTERNAL_STORAGE", true);
        }
    }
}
