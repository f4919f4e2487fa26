/*
 * Builds the SkiaSharp paints and margins used to draw the agenda, all scaled by one factor given
 * at construction. It also loads an embedded font for the icon text paint.
 */
using System.IO;
using System.Reflection;
using SkiaSharp;

namespace LannoTix.Models.Agenda
{
    public class AgendaPaints
    {
        public float ScalingFactor { get; }
        public float MarginLeft { get; }
        public float MarginRight { get; }
        public float MarginTop { get; }
        public SKPaint Fill { get; }
        public SKPaint Border { get; }
        public SKPaint Text { get; }
        public SKPaint AwesomeText { get; }
        public float TextSize { get; }

        public AgendaPaints(float scalingFactor)
        {
            TextSize = 16 * scalingFactor;
            ScalingFactor = scalingFactor;
            MarginLeft = 5 * scalingFactor;
            MarginRight = 14 * scalingFactor;
            // The top margin leaves room for one text line plus a gap. With a factor of 2,
            // TextSize is 32 and MarginTop is 32 + 10 = 42.
            MarginTop = TextSize + 5 * scalingFactor;
            // Fill and Border differ only in style, and both use a stroke width equal to the
            // scaling factor.
            Fill = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, StrokeWidth = scalingFactor };
            Border = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = scalingFactor };
            Text = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, TextSize = TextSize };
            AwesomeText = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                TextSize = 12 * scalingFactor,
                Typeface = GetTypeface("fa-regular-400.ttf"),
                IsLinearText = true
            };
        }

        /// <summary>
        /// Looks up a manifest resource named LannoTix.Resources.&lt;fullFontName&gt; in the
        /// running assembly. The constructor calls it while building AwesomeText, so the font must
        /// be embedded under that exact dotted name.
        /// </summary>
        public static SKTypeface GetTypeface(string fullFontName)
        {
            const string resourceIdentifier = "LannoTix.Resources";
            var assembly = Assembly.GetExecutingAssembly();

            // Don't use Path.Combine here ==> On iOS, ressources name are separated by dot as path...
            var fameworkFontStream = assembly.GetManifestResourceStream($"{resourceIdentifier}.{fullFontName}");
            // Returns null when no resource matches, so callers of this method must accept a null
            // typeface.
            return fameworkFontStream == null ? null : SKTypeface.FromStream(fameworkFontStream);
        }
    }
}
