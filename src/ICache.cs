/*
 * Declares the cache that loaded objects see: string settings and objects kept under keys, raw
 * streams saved, loaded or downloaded, files for the home screen with their URIs, pictures loaded
 * by address, and a way to empty it all.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Quatetec.Toolkit
{
	/// <summary>
	/// The cache that IsolatedStorageCache implements, as the objects it loads see it.
	/// </summary>
	public interface ICache
	{
		string GetString(string key);
		string GetStringOrDefault(string key, string defaultObject);
		/// <summary>
		/// Takes any object; in the tests, an int 3 set here comes back from GetString as "3".
		/// </summary>
		void SetString(string key, object value);
		Task<T> LoadObjectAsync<T>(string key) where T : class, new();
		Task<T> LoadObjectOrDefaultAsync<T>(string key, T defaultObject) where T : class, new();
		Task SaveObjectAsync(string key, object deserializedObject);
		Task<Stream> LoadStreamAsync(string key);
		Task<Stream> DownloadStreamAsync(string uri);
		Task<Uri> SaveStreamAsync(string key, Stream streamToSave);
		Task<Uri> SaveSharedShellContentStreamAsync(string key, Stream streamToSave);
		Uri SharedShellContentUri(string key);
		Task<BitmapImage> LoadBitmapImageAsync(string uri);
		void Clear();
	}
}
