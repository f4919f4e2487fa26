/*
 * Represents a version of up to four integer parts and orders versions part by part. The string
 * constructors split on a separator, '.' by default, and fill major, minor, build and revision in
 * that order, leaving missing parts at 0. All comparison operators go through Comparison, which
 * also decides how null compares. Equals compares the four parts directly.
 */
using System;
using Newtonsoft.Json;

namespace LannoTix.Models
{
    public class Version
    {
        public Version(string version, char separator)
        {
            // A null or empty string leaves all four parts at 0. Parts beyond the fourth are
            // ignored, so "1.2.3.4.5" reads as 1.2.3.4.
            if (string.IsNullOrEmpty(version))
                return;

            var strings = version.Split(separator);
            for (int i = 0; i < strings.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        // int.Parse throws FormatException on an empty or non-numeric part, as in
                        // "1..2" or "1.2-beta".
                        MajorVersion = int.Parse(strings[0]);
                        break;
                    case 1:
                        MinorVersion = int.Parse(strings[1]);
                        break;
                    case 2:
                        BuildNumber = int.Parse(strings[2]);
                        break;
                    case 3:
                        Revision = int.Parse(strings[3]);
                        break;
                }
            }
        }

        public Version(string version) : this(version, '.')
        {
        }

        public Version()
        {
        }

        [JsonProperty(PropertyName = "a")]
        public int MajorVersion { get; set; }

        [JsonProperty(PropertyName = "b")]
        public int MinorVersion { get; set; }

        [JsonProperty(PropertyName = "c")] 
        public int BuildNumber { get; set; }

        [JsonProperty(PropertyName = "d")] 
        public int Revision { get; set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator <(Version vers1, Version vers2)
        {
            return Comparison(vers1, vers2) < 0;
        }

        public static bool operator >(Version vers1, Version vers2)
        {
            return Comparison(vers1, vers2) > 0;
        }

        public static bool operator <=(Version vers1, Version vers2)
        {
            return Comparison(vers1, vers2) <= 0;
        }

        public static bool operator >=(Version vers1, Version vers2)
        {
            return Comparison(vers1, vers2) >= 0;
        }

        public static bool operator ==(Version vers1, Version vers2)
        {
            // Because Comparison tests with "is null", two null Versions compare equal and a null
            // never equals a non-null one.
            return Comparison(vers1, vers2) == 0;
        }

        public static bool operator !=(Version vers1, Version vers2)
        {
            return Comparison(vers1, vers2) != 0;
        }

        public override bool Equals(object obj)
        {
            // Returns false for null, since null is not a Version.
            if (!(obj is Version))
                return false;
            var otherVersion = (Version) obj;
            return MajorVersion == otherVersion.MajorVersion &&
                   MinorVersion == otherVersion.MinorVersion &&
                   BuildNumber == otherVersion.BuildNumber &&
                   Revision == otherVersion.Revision;
        }

        public static int Comparison(Version vers1, Version vers2)
        {
            // A null sorts after any version. Comparison(v, null) is -1, Comparison(null, v) is 1
            // and two nulls give 0, so v < null is true.
            if (vers2 is null || vers1 is null)
            {
                if (vers2 is null)
                {
                    if (!(vers1 is null))
                        return -1;
                    return 0;
                }

                return 1;
            }

            var comp = vers1.MajorVersion.CompareTo(vers2.MajorVersion);
            if (comp != 0)
                return comp;

            comp = vers1.MinorVersion.CompareTo(vers2.MinorVersion);
            if (comp != 0)
                return comp;

            comp = vers1.BuildNumber.CompareTo(vers2.BuildNumber);
            return comp != 0 ? comp : vers1.Revision.CompareTo(vers2.Revision);
        }

        public override string ToString()
        {
            return $"{MajorVersion}.{MinorVersion}.{BuildNumber}.{Revision}";
        }
    }
}
