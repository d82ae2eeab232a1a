using System.Drawing;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties
{
    /// <summary>
    /// The program's pictures. The original images are not part of the sources: each is a blank placeholder of its
    /// size, drawn in code.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap ok => Blank(16, 16);
        internal static Bitmap sign => Blank(32, 32);
        internal static Bitmap cancel => Blank(16, 16);
        internal static Bitmap open => Blank(32, 32);
        internal static Bitmap license => Blank(32, 32);
        internal static Bitmap identities => Blank(32, 32);
        internal static Bitmap Splash => Blank(662, 253, Color.White);

        internal static Icon YouSignLogo256 => Icon.FromHandle(Blank(256, 256, Color.SteelBlue).GetHicon());

        private static Bitmap Blank(int width, int height, Color? color = null)
        {
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color ?? Color.Transparent);
            }
            return bitmap;
        }
    }
}
