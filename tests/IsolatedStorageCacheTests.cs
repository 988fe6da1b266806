/*
 * Tests IsolatedStorageCache against the app's isolated store and a local HTTP server. Settings,
 * objects, streams and home-screen files are saved and read back by key. Downloads give null on an
 * HTTP error, and a picture is downloaded once, handed out as one instance from memory, and later
 * read from the store by a new cache.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Quatetec.Toolkit;
using SkiaSharp;
using Xunit;

// The tests share the app's one isolated store, so they stay in this one class, whose tests xunit
// runs one at a time.
public class IsolatedStorageCacheTests
{
    /// <summary>
    /// Implements ICacheable so that the test can check a loaded object is handed the cache that
    /// loaded it.
    /// </summary>
    public class Note : ICacheable
    {
        public string Text { get; set; }
        public ICache Cache { get; set; }
    }

    /// <summary>
    /// xunit makes a new class instance for each test, so each test gets its own cache over the one
    /// shared store.
    /// </summary>
    readonly IsolatedStorageCache cache = new IsolatedStorageCache();
    readonly byte[] bytes = { 1, 2, 3, 250 };

    /// <summary>
    /// 32 hex digits, new on each call, so files that one test leaves in the shared store never
    /// match another test's keys.
    /// </summary>
    static string NewKey()
    {
        return Guid.NewGuid().ToString("N");
    }

    static byte[] ReadAll(Stream stream)
    {
        var copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy.ToArray();
    }

    /// <summary>
    /// Writes a file named as the SHA-1 of the key's UTF-8 bytes in BitConverter's hyphenated hex,
    /// the name the tests below expect the cache to look under for that key.
    /// </summary>
    static void WriteUnderHash(string key, Action<Stream> write)
    {
        string hash = BitConverter.ToString(SHA1.HashData(Encoding.UTF8.GetBytes(key)));
        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
        using (var stream = store.CreateFile(hash))
            write(stream);
    }

    // Serves body on 127.0.0.1 at any path but /missing, which gives 404.
    static HttpListener Serve(byte[] body)
    {
        // Binding to port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is disposed, which ends this loop.
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                if (context.Request.Url.AbsolutePath == "/missing")
                    context.Response.StatusCode = 404;
                else
                    context.Response.OutputStream.Write(body);
                // Closing the response sends it, with an empty body for the 404.
                context.Response.Close();
            }
        });
        return listener;
    }

    [Fact]
    public void Settings_AreKeptUnderTheirKeys()
    {
        cache.SetString("name", "Mary");
        // The second SetString replaces the first under the same key.
        cache.SetString("name", "Jane");
        cache.SetString("count", 3);

        Assert.Equal("Jane", cache.GetString("name"));
        Assert.Equal("3", cache.GetString("count"));
        Assert.Equal("none", cache.GetStringOrDefault("missing", "none"));
    }

    [Fact]
    public async Task Objects_AreSavedAndLoadedUnderTheirKeys()
    {
        // A URL, with ':' and '/' in it, works as a key.
        string key = "http://example.invalid/" + NewKey();
        await cache.SaveObjectAsync(key, new Note { Text = "hello" });

        Note loaded = await cache.LoadObjectAsync<Note>(key);

        Assert.Equal("hello", loaded.Text);
        Assert.Same(cache, loaded.Cache);
        var fallback = new Note();
        // A missing key gives back the very fallback instance that was passed in.
        Assert.Same(fallback, await cache.LoadObjectOrDefaultAsync(NewKey(), fallback));
    }

    [Fact]
    public async Task LoadObjectAsync_ReadsDataContractFilesAndGivesNullForUnreadableOnes()
    {
        string written = NewKey(), unreadable = NewKey();
        // One file is written by DataContractSerializer, the other holds text that is neither JSON
        // nor XML.
        WriteUnderHash(written, stream => new DataContractSerializer(typeof(Note)).WriteObject(stream, new Note { Text = "old" }));
        WriteUnderHash(unreadable, stream => stream.Write(Encoding.UTF8.GetBytes("{ <neither")));

        Assert.Equal("old", (await cache.LoadObjectAsync<Note>(written)).Text);
        // Unreadable data gives null instead of an exception.
        Assert.Null(await cache.LoadObjectAsync<Note>(unreadable));
    }

    [Fact]
    public async Task Streams_AreKeptUnderTheirKeys()
    {
        string key = NewKey();

        Uri uri = await cache.SaveStreamAsync(key, new MemoryStream(bytes));

        // The URI is relative and spells out the key itself.
        Assert.False(uri.IsAbsoluteUri);
        Assert.Equal(key, uri.OriginalString);
        Assert.Equal(bytes, ReadAll(await cache.LoadStreamAsync(key)));
        Assert.Null(await cache.LoadStreamAsync(NewKey()));
    }

    [Fact]
    public async Task SharedShellContent_IsKeptForTheHomeScreen()
    {
        // The phone makes this folder for each app.
        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            store.CreateDirectory("Shared/ShellContent");
        string key = NewKey() + ".jpg";

        Uri uri = await cache.SaveSharedShellContentStreamAsync(key, new MemoryStream(bytes));

        Assert.Equal(new Uri("isostore:/Shared/ShellContent/" + key), uri);
        Assert.Equal(uri, cache.SharedShellContentUri(key));
        // A path starting "/Shared/ShellContent/" reaches the same file through LoadStreamAsync.
        Assert.Equal(bytes, ReadAll(await cache.LoadStreamAsync("/Shared/ShellContent/" + key)));
        // A key with no file under it gives null.
        Assert.Null(cache.SharedShellContentUri(NewKey()));
    }

    [Fact]
    public async Task DownloadStreamAsync_GivesTheBytesOrNullOnAWebError()
    {
        using (HttpListener server = Serve(bytes))
        {
            string root = server.Prefixes.Single();

            Assert.Equal(bytes, ReadAll(await cache.DownloadStreamAsync(root + "file")));
            // The server's 404 gives null.
            Assert.Null(await cache.DownloadStreamAsync(root + "missing"));
        }
    }

    [Fact]
    public async Task LoadBitmapImageAsync_DownloadsOnceThenKeepsThePicture()
    {
        var picture = new SKBitmap(4, 3);
        picture.Erase(SKColors.Blue);
        string url;
        BitmapImage first;
        using (HttpListener server = Serve(picture.Encode(SKEncodedImageFormat.Png, 100).ToArray()))
        {
            url = server.Prefixes.Single() + NewKey() + ".png";
            first = await cache.LoadBitmapImageAsync(url);

            Assert.Equal(4, first.PixelWidth);
            // The second load gives the same instance back without decoding the picture again.
            Assert.Same(first, await cache.LoadBitmapImageAsync(url));
            // Two threads start loads at once, so their hashes run side by side on pool threads.
            var bothStarted = new Barrier(2);
            // Each of two pool threads waits at the barrier, then starts 500 loads, so 1,000 loads
            // overlap; every one must give back the first instance.
            Task<BitmapImage>[][] loads = await Task.WhenAll(Enumerable.Range(0, 2).Select(_ => Task.Run(() =>
            {
                bothStarted.SignalAndWait();
                return Enumerable.Range(0, 500).Select(i => cache.LoadBitmapImageAsync(url)).ToArray();
            })));
            Assert.All(await Task.WhenAll(loads.SelectMany(started => started)), picture => Assert.Same(first, picture));
        }

        // The server is gone by now, so a new cache can find the picture only in the store; it
        // decodes a new instance of the same 4 x 3 picture.
        BitmapImage fromDisk = await new IsolatedStorageCache().LoadBitmapImageAsync(url);

        Assert.NotSame(first, fromDisk);
        Assert.Equal(3, fromDisk.PixelHeight);
    }

    [Fact]
    public async Task Clear_EmptiesTheSettingsAndTheStore()
    {
        string key = NewKey();
        cache.SetString("name", "Mary");
        await cache.SaveStreamAsync(key, new MemoryStream(bytes));

        cache.Clear();

        // After Clear, both the setting and the stored stream read as missing.
        Assert.Null(cache.GetString("name"));
        Assert.Null(await cache.LoadStreamAsync(key));
    }
}
