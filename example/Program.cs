using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Quatetec.Toolkit;
using Quatetec.Toolkit.Extensions;

// Does what a phone app did with the toolkit: loads a picture (downloaded once, then kept), makes
// its home-screen tile and saves it where the home screen can read it.
class Program
{
    static async Task Main(string[] args)
    {
        // The phone makes this folder for each app.
        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            store.CreateDirectory("Shared/ShellContent");

        var cache = new IsolatedStorageCache();
        BitmapImage picture = await cache.LoadBitmapImageAsync(args[0]);
        if (picture == null)
        {
            Console.WriteLine("No picture could be had at " + args[0]);
            return;
        }

        using (Stream tile = picture.ToVerticallyCenteredTile())
            Console.WriteLine(await cache.SaveSharedShellContentStreamAsync("tile.jpg", tile));

        var app = new Application();
        Console.WriteLine(app.GetProduct() + " " + app.GetVersion());
    }
}
