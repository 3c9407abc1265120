/*
 * Turns a GDI+ bitmap into a WPF image by saving it as PNG bytes in memory and decoding them
 * again.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace AudioClips.Desktop.Handlers
{
    public static class BitmapHandler
    {
        /// <summary>
        /// A frozen WPF image of the bitmap.
        /// </summary>
        public static BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                // Save leaves the stream at its end, so it must be rewound before the decoder
                // reads it.
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays valid after the
                // using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // A frozen image can be used from other threads than the one that made it.
                image.Freeze();
                return image;
            }
        }
    }
}
