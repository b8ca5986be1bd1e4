using System.Drawing;

namespace Wallbox_Verwaltungs_Tool.Properties
{
    /// <summary>
    /// The images of the program. They are plain placeholders drawn in code: a wallbox tile
    /// background and the two states of the automatic refresh icon.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap _wallbox_grey_outbound;
        private static Bitmap _timer2;
        private static Bitmap _timer2_Off;

        /// <summary>
        /// Background of a wallbox tile on the overview.
        /// </summary>
        internal static Bitmap Wallbox_grey_outbound
        {
            get { return _wallbox_grey_outbound ??= Placeholder(64, 64, Color.Gainsboro); }
        }

        /// <summary>
        /// Refresh icon while the automatic status refresh runs.
        /// </summary>
        internal static Bitmap Timer2
        {
            get { return _timer2 ??= Placeholder(32, 32, Color.LimeGreen); }
        }

        /// <summary>
        /// Refresh icon while the automatic status refresh is off.
        /// </summary>
        internal static Bitmap Timer2_Off
        {
            get { return _timer2_Off ??= Placeholder(32, 32, Color.DarkGray); }
        }

        private static Bitmap Placeholder(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }
    }
}
