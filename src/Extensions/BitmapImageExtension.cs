/*
 * Turns a bitmap into a square 173-pixel JPEG tile. The image is scaled so its shorter side fills
 * the tile, centered vertically, rendered into a WriteableBitmap and encoded into a memory stream.
 */
using System.IO;
using Microsoft.Phone;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Quatetec.Toolkit.Extensions
{
    public static class BitmapImageExtension
    {
        private const int TILE_SIZE = 173;

        public static Stream ToVerticallyCenteredTile(this BitmapImage bitmapImage)
        {
            #region Calculate the image dimensions

            int width = bitmapImage.PixelWidth;
            int height = bitmapImage.PixelHeight;

            Image imageControl = new Image
                                     {
                                         Source = bitmapImage,
                                         Width = width,
                                         Height = height
                                     };

            // Scaling by the shorter side makes both scaled sides at least TILE_SIZE; e.g. 346x519
            // gives scale 0.5 and scaled height 259.5.
            double minSize = height < width ? height : width;
            double scaleFactor = TILE_SIZE/minSize;
            double scaledHeight = height*scaleFactor;

            #endregion

            #region Scale and translate the image

            // TranslateY moves the image up by half its overflow, e.g. (259.5-173)/-2 = -43.25.
            // With no TranslateX, extra width is cropped on the right.
            var transform = new CompositeTransform
                                {
                                    ScaleX = scaleFactor,
                                    ScaleY = scaleFactor,
                                    TranslateY = (scaledHeight - TILE_SIZE)/-2
                                };

            #endregion

            var stream = new MemoryStream();
            var tile = new WriteableBitmap(TILE_SIZE, TILE_SIZE);
            tile.Render(imageControl, transform);
            tile.Invalidate();
            tile.SaveJpeg(stream, TILE_SIZE, TILE_SIZE, 0, 100);
            // The stream is returned undisposed and rewound so the caller reads the JPEG from its
            // start.
            stream.Position = 0;
            return stream;
        }
    }
}
