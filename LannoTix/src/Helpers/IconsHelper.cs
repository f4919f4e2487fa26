/*
 * Decodes an int bitmask of slot icons, where bit i selects SlotIcons[i]. It can return the
 * matching glyphs as one string or return each set bit as its own value.
 */
using System.Collections.Generic;
using Mobile.Core.Views.AwesomeV5;

namespace LannoTix.Helpers
{

    public static class IconsHelper
    {

        /// <summary>
        /// A position in this array is a bit position, so reordering or inserting entries changes
        /// what stored masks mean. Its 24 entries cover bits 0 to 23.
        /// </summary>
        public static AwesomeCharV5[] SlotIcons = { AwesomeCharV5.Baby,
            AwesomeCharV5.GlassesSolid,
            AwesomeCharV5.HandshakeSolid,
            AwesomeCharV5.BraceSolid,
            AwesomeCharV5.StethoscopeSolid,
            AwesomeCharV5.HeartbeatSolid,
            AwesomeCharV5.LungsSolid,
            AwesomeCharV5.NoseSolid,
            AwesomeCharV5.PrescriptionSolid,
            AwesomeCharV5.Allergies,
            AwesomeCharV5.UserMd,
            AwesomeCharV5.PillsSolid,
            AwesomeCharV5.SyringeSolid,
            AwesomeCharV5.TintSolid,
            AwesomeCharV5.Teeth,
            AwesomeCharV5.VialSolid,
            AwesomeCharV5.Microscope,
            AwesomeCharV5.Stomach,
            AwesomeCharV5.Weight,
            AwesomeCharV5.UtensilsSolid,
            AwesomeCharV5.Hand,
            AwesomeCharV5.WalkingSolid,
            AwesomeCharV5.Kiss,
            AwesomeCharV5.SyncAltSolid
        };

        /// <summary>
        /// Glyphs are joined in bit order, so 5 (bits 0 and 2) gives the Baby glyph then the Brace
        /// glyph. Bits above 23 are ignored, and 0 gives null, not an empty string.
        /// </summary>
        public static string IntToIcon(int iconInt)
        {
            if (iconInt == 0)
            {
                return null;
            }

            var res = string.Empty;
            for (var i = 0; i < SlotIcons.Length; i++)
            {
                if ((iconInt & (1 << i)) != 0)
                {
                    res += AwesomeV5.Icons[SlotIcons[i]];
                }
            }

            return res;
        }

        /// <summary>
        /// Splits a mask into its single-bit values, so 5 gives [1, 4]. As with IntToIcon, 0 gives
        /// null.
        /// </summary>
        public static int[] IntToIconArray(int iconInt)
        {
            if (iconInt == 0)
            {
                return null;
            }

            var list = new List<int>();

            for (var i = 0; i < SlotIcons.Length; i++)
            {
                if ((iconInt & (1 << i)) != 0)
                {
                    list.Add((1 << i));
                }
            }

            return list.ToArray();
        }
    }

}
