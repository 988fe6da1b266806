// Stand-in for the phone's picture types: System.Windows.Controls.Image,
// System.Windows.Media.CompositeTransform, System.Windows.Media.Imaging.BitmapImage and
// WriteableBitmap, and the SaveJpeg extension. The phone's renderer is not rebuilt: decoding,
// drawing and JPEG encoding are handed on to SkiaSharp.
using System.IO;
using SkiaSharp;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public class Image
    {
        public BitmapImage Source { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}

namespace System.Windows.Media
{
    public class CompositeTransform
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        public double TranslateY { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        internal SKBitmap Bitmap { get; private set; }

        public int PixelWidth => Bitmap?.Width ?? 0;

        public int PixelHeight => Bitmap?.Height ?? 0;

        public void SetSource(Stream streamSource)
        {
            Bitmap = SKBitmap.Decode(streamSource) ?? throw new ArgumentException("The stream holds no picture that can be decoded.");
        }
    }

    public class WriteableBitmap
    {
        internal SKBitmap Pixels { get; }

        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Pixels = new SKBitmap(pixelWidth, pixelHeight);
            Pixels.Erase(SKColors.Transparent);
        }

        /// <summary>
        /// Draws the element's picture at its Width x Height, scaled, then moved by TranslateY.
        /// </summary>
        public void Render(Image element, CompositeTransform transform)
        {
            using (var canvas = new SKCanvas(Pixels))
            using (var picture = SKImage.FromBitmap(element.Source.Bitmap))
            {
                canvas.Translate(0, (float)transform.TranslateY);
                canvas.Scale((float)transform.ScaleX, (float)transform.ScaleY);
                canvas.DrawImage(picture, new SKRect(0, 0, (float)element.Width, (float)element.Height), new SKSamplingOptions(SKFilterMode.Linear));
            }
        }

        // The phone commits rendered pixels here; this stand-in draws straight into them.
        public void Invalidate()
        {
        }
    }
}

namespace Microsoft.Phone
{
    public static class Extensions
    {
        /// <summary>
        /// Writes the bitmap to the stream as a JPEG of the given size and quality. The phone
        /// ignores orientation, and so does this stand-in.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap scaled = bitmap.Pixels.Resize(new SKImageInfo(targetWidth, targetHeight), new SKSamplingOptions(SKFilterMode.Linear)))
            using (SKData data = scaled.Encode(SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(targetStream);
        }
    }
}
