using System;
using System.Drawing;
using System.Drawing.Text;

namespace BelbeZo
{
    public static class FontCollectionExtensions
    {
        /// <summary>
        /// The first family of a font collection loaded with AddFontFile. Off Windows, libgdiplus cannot
        /// measure a font of a private collection (FontFamilyNotFound on Height), so the installed family of
        /// the same name is used there.
        /// </summary>
        public static FontFamily Family(this PrivateFontCollection fonts)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return fonts.Families[0];
            return new FontFamily(fonts.Families[0].Name);
        }
    }
}
