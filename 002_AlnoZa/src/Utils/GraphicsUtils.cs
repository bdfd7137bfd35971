using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AlnoZa.Utils
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// A thumbnail of the given size from the middle of the image, cut to the size's aspect
        /// ratio so the black bars of a letterboxed video picture fall away.
        /// </summary>
        public static Image AdjustYouTubeThumbnail(Image image, int width, int height)
        {
            int cutWidth = Math.Min(image.Width, image.Height * width / height);
            int cutHeight = Math.Min(image.Height, image.Width * height / width);
            Bitmap thumbnail = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(thumbnail))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, new Rectangle(0, 0, width, height), new Rectangle((image.Width - cutWidth) / 2, (image.Height - cutHeight) / 2, cutWidth, cutHeight), GraphicsUnit.Pixel);
            }
            return thumbnail;
        }
    }
}
