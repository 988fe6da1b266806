/*
 * Tests the toolkit's extension methods: the product name and version read for the running app,
 * title-casing of a string, and the square JPEG tile cut from the middle of a tall picture.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Quatetec.Toolkit;
using Quatetec.Toolkit.Extensions;
using SkiaSharp;
using Xunit;

public class ExtensionTests
{
    [Fact]
    public void GetProductAndGetVersion_ReadTheCallingApp()
    {
        var app = new Application();

        Assert.Equal("Toolkit Tests", app.GetProduct());
        Assert.Equal("2.3.4.5", app.GetVersion());
        // Both extensions accept a null Application and give null rather than throwing.
        Assert.Null(((Application)null).GetProduct());
        Assert.Null(((Application)null).GetVersion());
    }

    [Fact]
    public void ToTitleCase_CapitalisesEachWord()
    {
        // Each word is lowered and then capitalised; a hyphen starts a new word, but an apostrophe
        // does not.
        Assert.Equal("Mary-Jane O'neil", "mary-JANE o'neil".ToTitleCase());
        Assert.Null(((string)null).ToTitleCase());
    }

    [Fact]
    public void ToVerticallyCenteredTile_GivesTheMiddleOfATallPictureAsASquareJpeg()
    {
        // Red bands at top and bottom that the centred crop leaves out, green in the middle.
        var picture = new SKBitmap(346, 519);
        using (var canvas = new SKCanvas(picture))
        using (var green = new SKPaint { Color = SKColors.Lime })
        {
            canvas.Clear(SKColors.Red);
            // The green band covers rows 80 to 439, leaving 80 red rows above and below; a centred
            // 346-row square spans rows 86.5 to 432.5, inside the green.
            canvas.DrawRect(0, 80, 346, 359, green);
        }
        var bitmapImage = new BitmapImage();
        bitmapImage.SetSource(picture.Encode(SKEncodedImageFormat.Png, 100).AsStream());

        Stream tile = bitmapImage.ToVerticallyCenteredTile();

        Assert.Equal(0, tile.Position);
        using SKCodec codec = SKCodec.Create(tile);
        Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
        SKBitmap result = SKBitmap.Decode(codec);
        // The tile is expected at 173 pixels, half the 346-pixel width.
        Assert.Equal(173, result.Width);
        Assert.Equal(173, result.Height);
        // The loose bounds leave room for JPEG loss, while still failing if any red band were
        // kept.
        Assert.All(result.Pixels, pixel => Assert.True(pixel.Green > 200 && pixel.Red < 60, pixel.ToString()));
    }
}
