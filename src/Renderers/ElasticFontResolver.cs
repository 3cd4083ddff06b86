using PdfSharpCore.Fonts;

namespace Scada.Web.Plugins.PlgElasticReport.Builder.Renderers
{
    /// <summary>
    /// Resolves the fonts of PDF reports from the font files installed on the machine.
    /// <para>Разрешает шрифты PDF-отчётов по файлам шрифтов, установленным на компьютере.</para>
    /// </summary>
    public class ElasticFontResolver : IFontResolver
    {
        /// <summary>
        /// Finds the installed font files; a family that is not installed gives null.
        /// </summary>
        private readonly PdfSharpCore.Utils.FontResolver installedFonts = new() { NullIfFontNotFound = true };


        /// <summary>
        /// Gets the name of the font family used when a requested family is not installed.
        /// </summary>
        public string DefaultFontName => "DejaVu Sans";


        /// <summary>
        /// Resolves the typeface, falling back to the default family when the requested one is
        /// not installed, so a style sheet naming Arial still renders without Arial.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return installedFonts.ResolveTypeface(familyName, isBold, isItalic) ??
                installedFonts.ResolveTypeface(DefaultFontName, isBold, isItalic);
        }

        /// <summary>
        /// Gets the font file data of the resolved face.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            return installedFonts.GetFont(faceName);
        }
    }
}
