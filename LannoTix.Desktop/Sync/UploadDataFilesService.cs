/*
 * UploadFiles and RestartUpload set IsUploading and give Send a way to get the queue. UploadFiles
 * builds a fresh list from the engine, zipping each directory; RestartUpload reads the queue saved
 * in dataFilesUpload.dat. Send writes the queue back before each file goes out and removes an
 * entry only after it is sent or found missing. It deletes the queue file once the list is empty.
 * Progress, messages and statuses go out through the three events, and Finish clears IsUploading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Interfaces.Sync;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Bridge;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;
using Status = Mobile.Core.Models.Enums.UploadStatus;

namespace LannoTix.Desktop.Sync
{
    /// <summary>
    /// Sends the engine's data files one by one (each directory zipped), keeping what is left to send in a file of
    /// the app's folder so that RestartUpload finishes an interrupted upload, even after a restart.
    /// </summary>
    public class UploadDataFilesService : IUploadDataFilesService
    {
        private const string QueueFile = "dataFilesUpload.dat";

        public event EventHandler<double> UploadProgress;
        public event EventHandler<string> UploadMessage;
        public event EventHandler<Status> UploadStatus;

        public IEngine Engine { get; set; }
        public bool IsUploading { get; set; }
        public double CurrentProgress { get; set; }

        public Task UploadFiles()
        {
            // A call made while an upload is running returns at once without starting another.
            if (IsUploading)
                return Task.CompletedTask;

            IsUploading = true;
            return Task.Run(() => Send(() =>
            {
                // An Engine set from outside is used first; otherwise the bridge service finds one
                // from the settings.
                var engine = Engine ?? MobileUnity.Resolve<IBridgeService>().GetEngineService();
                if (engine == null)
                    throw new InvalidOperationException("Aucun logiciel trouvé");
                Report(Status.Processing, "Préparation des fichiers...");
                var files = engine.GetFilesToUpload().Concat(engine.GetDirectoriesToUpload().Select(Zip)).ToList();
                return new Queue { Source = engine.SoftwareSource, Total = files.Count, Files = files };
            }));
        }

        public Task RestartUpload()
        {
            // There is nothing to resume when no queue file was left behind.
            if (IsUploading || !MobileUnity.Resolve<IFileService>().FileExists(QueueFile))
                return Task.CompletedTask;

            IsUploading = true;
            return Send(() => JsonConvert.DeserializeObject<Queue>(MobileUnity.Resolve<IFileService>().ReadFileContent(QueueFile)));
        }

        private async Task Send(Func<Queue> load)
        {
            var fileService = MobileUnity.Resolve<IFileService>();
            try
            {
                var queue = load();
                var service = MobileUnity.Resolve<IBridgeWebService>();
                while (queue.Files.Any())
                {
                    // The queue is saved before sending, so after an interruption the file still
                    // lists the current file and RestartUpload sends it again.
                    fileService.WriteOrCreate(QueueFile, JsonConvert.SerializeObject(queue));
                    // This is the position of the first file left: Total 5 with 3 files left gives
                    // file 3.
                    var current = queue.Total - queue.Files.Count + 1;
                    if (File.Exists(queue.Files[0]))
                    {
                        Report(Status.Uploading, $"Envoi du fichier {current} sur {queue.Total}");
                        // p runs from 0 to 100 within one file. File 3 of 5 at 50% reports (2 +
                        // 0.5) / 5 = 0.5 overall.
                        await service.UploadDataFiles(new DataFile(queue.Files[0], p => Progress((current - 1 + p / 100.0) / queue.Total)), queue.Total, current, queue.Source);
                        if (!service.IsSuccess)
                        {
                            // The queue file stays, with this file first, for RestartUpload.
                            Finish(Status.Error, $"Envoi interrompu, il reprendra plus tard : {service.Message}");
                            return;
                        }
                    }
                    // A path that no longer exists is dropped without being sent, but it still
                    // counts in Total.
                    queue.Files.RemoveAt(0);
                }

                fileService.Delete(QueueFile);
                Progress(1);
                Finish(Status.Success, $"{queue.Total} fichier(s) envoyé(s)");
            }
            catch (Exception e)
            {
                // Every failure ends here, including when no engine is found. A queue file already
                // written is kept.
                Finish(Status.Error, $"Envoi interrompu : {e.Message}");
            }
        }

        private static string Zip(string directory)
        {
            var zip = Path.Combine(Path.GetTempPath(), Path.GetFileName(directory) + ".zip");
            // CreateFromDirectory throws when the target file exists, so a zip left from an
            // earlier run is removed first.
            File.Delete(zip);
            ZipFile.CreateFromDirectory(directory, zip);
            return zip;
        }

        private void Progress(double progress)
        {
            CurrentProgress = progress;
            UploadProgress?.Invoke(this, progress);
        }

        private void Report(Status status, string message)
        {
            UploadMessage?.Invoke(this, message);
            UploadStatus?.Invoke(this, status);
        }

        private void Finish(Status status, string message)
        {
            IsUploading = false;
            Report(status, message);
        }

        /// <summary>
        /// Serialised as JSON into the queue file. Files[0] is the next file to send.
        /// </summary>
        private class Queue
        {
            public SoftwareSource Source { get; set; }
            public int Total { get; set; }
            public List<string> Files { get; set; }
        }

        private class DataFile : IProgessable
        {
            private readonly Action<int> _onProgress;

            public DataFile(string localPath, Action<int> onProgress)
            {
                LocalPath = localPath;
                _onProgress = onProgress;
            }

            public string LocalPath { get; }
            public CancellationToken CancellationToken => CancellationToken.None;

            public void SetProgress(int progress)
            {
                _onProgress(progress);
            }
        }
    }
}
