// Stand-in for the phone's contacts provider (ContactsContract through the ContentResolver): raw contacts and their
// data rows (name, phone numbers), kept by the device; deleting a raw contact deletes its data.
using System.Collections.Generic;
using System.Linq;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public partial class ContentValues
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void Put(string key, string value) => Values[key] = value;
    }

    public partial class ContentResolver
    {
        /// <summary>Adds a row to the table the uri names; returns the new row's uri.</summary>
        public Uri Insert(Uri uri, ContentValues values) => Android.Host.Contacts.Insert(uri.ToString(), values.Values);

        /// <summary>Deletes the rows matching the selection ("column = ? AND ..." with its arguments); returns their count.</summary>
        public int Delete(Uri uri, string where, string[] selectionArgs) => Android.Host.Contacts.Delete(uri.ToString(), where, selectionArgs);
    }

    public static class ContentUris
    {
        public static long ParseId(Uri contentUri) => long.Parse(contentUri.ToString().Split('/').Last());
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class RawContacts
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/raw_contacts");

            public static class InterfaceConsts
            {
                public const string AccountType = "account_type";
                public const string SourceId = "sourceid";
            }
        }

        public static class Data
        {
            public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/data");

            public static class InterfaceConsts
            {
                public const string RawContactId = "raw_contact_id";
                public const string Mimetype = "mimetype";
            }
        }

        public static class CommonDataKinds
        {
            public static class StructuredName
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string DisplayName = "data1";
            }

            public static class Phone
            {
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public const string Number = "data1";
            }
        }
    }
}

namespace Android.Host
{
    /// <summary>The device's contacts: rows by table ("raw_contacts", "data"), each with its "_id".</summary>
    public static class Contacts
    {
        private static readonly Dictionary<string, List<Dictionary<string, string>>> Tables = new Dictionary<string, List<Dictionary<string, string>>>
        {
            ["raw_contacts"] = new List<Dictionary<string, string>>(),
            ["data"] = new List<Dictionary<string, string>>()
        };
        private static int _lastId;

        private static List<Dictionary<string, string>> Table(string uri) => Tables[uri.Split('/').Last()];

        internal static Uri Insert(string uri, Dictionary<string, string> values)
        {
            lock (Tables)
            {
                var row = new Dictionary<string, string>(values) { ["_id"] = (++_lastId).ToString() };
                Table(uri).Add(row);
                return Uri.Parse(uri + "/" + row["_id"]);
            }
        }

        internal static int Delete(string uri, string where, string[] args)
        {
            // Only a selection of "column = ?" terms joined by " AND " is understood, with each
            // column matched to the argument at its position. A null selection matches every row.
            // The contacts provider evaluates the selection as SQL instead.
            var columns = (where ?? "").Split(" AND ", System.StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('=')[0].Trim()).ToList();
            lock (Tables)
            {
                var rows = Table(uri).Where(r => columns.Select((c, i) => r.TryGetValue(c, out var v) && v == args[i]).All(m => m)).ToList();
                var ids = rows.Select(r => r["_id"]).ToHashSet();
                Table(uri).RemoveAll(rows.Contains);
                // The raw contact and its data rows are removed at once, whereas the contacts
                // provider only flags a raw contact as deleted unless the caller is a sync
                // adapter.
                if (uri == ContactsContract.RawContacts.ContentUri.ToString())
                    Tables["data"].RemoveAll(d => ids.Contains(d[ContactsContract.Data.InterfaceConsts.RawContactId]));
                return rows.Count;
            }
        }

        /// <summary>Each contact as the phone book shows it: its name, then its numbers.</summary>
        public static IEnumerable<string> List()
        {
            lock (Tables)
                return Tables["raw_contacts"].Select(r => Tables["data"].Where(d => d[ContactsContract.Data.InterfaceConsts.RawContactId] == r["_id"]).ToList())
                    .Select(d => Value(d, ContactsContract.CommonDataKinds.StructuredName.ContentItemType).FirstOrDefault()
                        + ": " + string.Join(", ", Value(d, ContactsContract.CommonDataKinds.Phone.ContentItemType)))
                    .ToList();
        }

        private static IEnumerable<string> Value(List<Dictionary<string, string>> data, string mimetype) =>
            data.Where(d => d[ContactsContract.Data.InterfaceConsts.Mimetype] == mimetype).Select(d => d["data1"]);
    }
}
