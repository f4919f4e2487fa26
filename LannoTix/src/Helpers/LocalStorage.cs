/*
 * Keeps a list of ContactApiModel messages as JSON in one local file. Each store call reads the
 * whole list, appends to it and rewrites the file. ClearMessages deletes the file, and later reads
 * then start from an empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Models.Api;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Helpers
{

    public static class LocalStorage
    {
        private static readonly IFileService FileHelper = MobileUnity.Resolve<IFileService>();

        private const string MessageFile = "messagefile";

        public static async Task StoreMessageAsync(ContactApiModel model)
        {
            var list = await GetContactApiModels();

            list.Add(model);
            var content = JsonConvert.SerializeObject(list);

            FileHelper.WriteOrCreate(MessageFile, content);
        }
        
        public static async Task StoreMessagesAsync(IEnumerable<ContactApiModel> model)
        {
            var list = await GetContactApiModels();

            list.AddRange(model);
            var content = JsonConvert.SerializeObject(list);

            FileHelper.WriteOrCreate(MessageFile, content);
        }

        /// <summary>
        /// A missing file gives an empty list rather than null.
        /// </summary>
        public static async Task<IEnumerable<ContactApiModel>> GetMessagesAsync()
        {
            if (!FileHelper.FileExists(MessageFile))
            {
                return new List<ContactApiModel>();
            }

            var content = await FileHelper.ReadFileContentAsync(MessageFile);

            return JsonConvert.DeserializeObject<IEnumerable<ContactApiModel>>(content);
        }

        public static void ClearMessages()
        {
            FileHelper.Delete(MessageFile);
        }

        /// <summary>
        /// Returns a mutable List so that the store methods can append before serializing. A
        /// missing file gives an empty list.
        /// </summary>
        private static async Task<List<ContactApiModel>> GetContactApiModels()
        {
            List<ContactApiModel> list;
            if (FileHelper.FileExists(MessageFile))
            {
                var content = await FileHelper.ReadFileContentAsync(MessageFile);

                list = JsonConvert.DeserializeObject<List<ContactApiModel>>(content);
            }
            else
            {
                list = new List<ContactApiModel>();
            }

            return list;
        }
    }
}
