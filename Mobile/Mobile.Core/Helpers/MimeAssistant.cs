/*
 * Maps a file extension to its MIME type from a fixed table, and falls back to a default the
 * caller supplies.
 */
using System;
using System.Collections.Generic;

namespace Mobile.Core.Helpers
{
    public static class MimeAssistant
    {
        /// <summary>
        /// The comparer ignores case, so ".PDF" and ".pdf" find the same entry. The table is static
        /// and read-only after initialisation, and the lookup only reads it.
        /// </summary>
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".heic", "image/heic" },
            { ".txt", "text/plain" },
            { ".csv", "text/csv" },
            { ".xml", "application/xml" },
            { ".json", "application/json" },
            { ".doc", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".zip", "application/zip" },
            { ".mp3", "audio/mpeg" },
            { ".wav", "audio/wav" },
            { ".mp4", "video/mp4" }
        };

        /// <summary>
        /// The extension includes its dot (".pdf"); an unknown one gives defaultMime.
        /// </summary>
        public static string GetMimeType(string extension, string defaultMime)
        {
            // A null extension skips the lookup, because Dictionary.TryGetValue throws on a null
            // key. An extension without its dot, such as "pdf", is not found either, and yields
            // defaultMime.
            return extension != null && Types.TryGetValue(extension, out var mime) ? mime : defaultMime;
        }
    }
}
