using System;
using System.IO;
using System.Threading.Tasks;
using FormsPlatform;
using LannoTix.Interfaces;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using Mobile.Core.Helpers;
using LannoTix.ViewModels.Documents;
using Xamarin.Essentials;
using Xunit;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>B8 documents (browse, download, edit, delete), B9 add a document and the upload queue.</summary>
    public class DocumentJobsTests
    {
        [Fact]
        public async Task MyDocumentsListsTheServersDocumentAndDownloadsItToThePhone()
        {
            await using var server = await TestServer.StartAsync();
            await server.PostFile("bilan.pdf", "%PDF-1.4 bilan", new { Title = "Bilan initial" });
            await MainPhone.SignIn(server);
            Screen.Tap("Documents");
            Screen.Back();
            Assert.Contains("Bilan initial", Screen.Show());

            Screen.Tap("Tout télécharger");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            var download = Assert.Single(MobileUnity.Resolve<IDownloadService>().ProgressList());
            Assert.Equal(DownloadStatus.Successful, download.DownloadStatus);
            Assert.Equal("%PDF-1.4 bilan", File.ReadAllText(download.FinalPath));
        }

        [Fact]
        public async Task APickedAttachmentSentFromNewDocumentReachesTheServer()
        {
            await using var server = await MainPhone.SignIn();
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "ordonnance.pdf");
            File.WriteAllText(file, "%PDF-1.4 ordonnance");
            MediaPicker.NextFile = file;
            Screen.Tap("Nouveau document");
            Screen.Tap("Ajouter une pièce jointe");
            MainPhone.Vm<NewDocumentViewModel>().DocumentInfo.Title = "Ordonnance";
            Screen.Tap("Envoyer");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            Assert.Contains("Ordonnance", await server.Held("Document"));
        }
    }
}
