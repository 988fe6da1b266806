using System;
using System.IO;
using Polenter.Serialization;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Net;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Quatetec.Toolkit
{
	/// <summary>
	/// This method of caching ties the cache into some of the more complex behavios of the phone apps platform.
	/// 
	/// Data in the local isolated storage (like calling <see cref="LoadObjectAsync" />) is tried to be deserialized using
	/// <see cref="SharpSerializer" /> to serialize objects. However, there are odd things that do not serialize with it.
	/// If that happens, <see cref="DataContractSerializer" />  is then tried, then halted if it fails.
	/// 
	/// Images are cached in unencrypted local storage using the SHA1 hash of the given URL.
	/// </summary>
	public class IsolatedStorageCache : ICache
	{
		readonly System.Security.Cryptography.SHA1 sha1 = new SHA1Managed();
		Dictionary<String, BitmapImage> bitmapImageCache = new Dictionary<string,BitmapImage>();

		public string GetString(string key)
		{
			// Settings hold objects, so non-string values come back as their ToString form.
			if(IsolatedStorageSettings.ApplicationSettings.Contains(key))
				return IsolatedStorageSettings.ApplicationSettings[key].ToString();
			else
				return null;
		}

		public string GetStringOrDefault(string key, string defaultObject)
		{
			string str = GetString(key);
			if(str == null)
				return defaultObject;
			else
				return str;
		}

		public void SetString(string key, object value)
		{
			// Changes stay in memory until the settings are saved; this method does not call Save.
			if(IsolatedStorageSettings.ApplicationSettings.Contains(key))
				IsolatedStorageSettings.ApplicationSettings[key] = value;
			else
				IsolatedStorageSettings.ApplicationSettings.Add(key, value);
		}

		public async Task<T> LoadObjectAsync<T>(string key) where T : class, new()
		{
			// The key is hashed so any string, URLs included, maps to a valid file name, and the
			// same key always maps to the same file.
			string hashedKey = await GetHashAsync(key);
			T result = null;

			try
			{
				using(var file = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if(file.FileExists(hashedKey))
					{
						using(var storageFileStream = new IsolatedStorageFileStream(hashedKey, FileMode.Open, FileAccess.Read, file))
						{
							// Passing true selects binary mode, so files written here must be read
							// back with the same setting.
							SharpSerializer sharpSerializer = new SharpSerializer(true);
							try
							{
								// Deserialization runs on a background thread, as saving does.
								result = await TaskEx.Run(() => sharpSerializer.Deserialize(storageFileStream) as T);
							}
							catch(Polenter.Serialization.Core.DeserializingException)
							{
								// maybe DataContractSerializer can read this?
								try
								{
									DataContractSerializer dcSerializer = new DataContractSerializer(typeof(T));
									// SharpSerializer's try has moved the stream on, so read from the start.
									storageFileStream.Position = 0;
									result = dcSerializer.ReadObject(storageFileStream) as T;
								}
								catch(SerializationException)
								{
									// This returns straight away, so the ICacheable step below is
									// skipped and callers of the OrDefault variant get their
									// default.
									return null;
								}
							}
						}
					}
				}
			}
			catch {  }

			// Loaded objects that implement ICacheable are handed this cache; a null result skips
			// this.
			if(result is ICacheable)
				(result as ICacheable).Cache = this;
			return result;
		}

		public async Task<T> LoadObjectOrDefaultAsync<T>(string key, T defaultObject) where T : class, new()
		{
			T item = await LoadObjectAsync<T>(key);
			if(item == null)
				return defaultObject;
			return item;
		}

		public async Task SaveObjectAsync(string key, object deserializedObject)
		{
			string hashedKey = await GetHashAsync(key);

			try
			{
				using(var file = IsolatedStorageFile.GetUserStoreForApplication())
				{
					using(var storageFileStream = new IsolatedStorageFileStream(hashedKey, FileMode.Create, FileAccess.Write, file))
					{
						// half of our time on a WP7 device is spent on serialization, so move it to a background thread
						SharpSerializer sharpSerializer = new SharpSerializer(true);
						await TaskEx.Run(() => {
							sharpSerializer.Serialize(deserializedObject, storageFileStream);
						});
					}
				}
			}
			catch {  }
		}

		public async Task<Stream> LoadStreamAsync(string key)
		{
			MemoryStream memoryStream = null;

			try
			{
				using(var file = IsolatedStorageFile.GetUserStoreForApplication())
				{
					// This key is used as given, not hashed; LoadBitmapImageAsync passes the hash
					// itself.
					if(!file.FileExists(key))
						return null;

					using(var storageFileStream = new IsolatedStorageFileStream(key, FileMode.Open, FileAccess.Read, file))
					{
						// The whole file is copied into memory, so the returned stream stays
						// usable after the storage file is closed.
						byte[] bytes = new byte[storageFileStream.Length];
						await storageFileStream.ReadAsync(bytes, 0, bytes.Length);
						memoryStream = new MemoryStream(bytes);
					}
				}
			}
			catch { }

			return memoryStream;
		}

		/// <summary>
		/// Downloads a stream from the given URI; returns null if the download fails with a web error.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		public async Task<Stream> DownloadStreamAsync(string uri)
		{
			WebClient webClient = new WebClient();
			Stream result = null;

			try {
				result = new MemoryStream(await webClient.DownloadDataTaskAsync(uri));
			}
			catch (WebException) { result = null; }

			return result;
		}

		public async Task<Uri> SaveStreamAsync(string key, Stream streamToSave)
		{
			// a stream can only be read once, so make a copy of its contents and put it in memory
			byte[] bytes = null;
			await TaskEx.Run(() => {
				bytes = new byte[streamToSave.Length];
				streamToSave.Read(bytes, 0, bytes.Length);
				// The position is reset so the caller can still read the stream;
				// LoadBitmapImageAsync decodes the very stream it just saved.
				streamToSave.Position = 0;
			});

			try {
				using(var file = IsolatedStorageFile.GetUserStoreForApplication()) {
					using(var storageFileStream = new IsolatedStorageFileStream(key, FileMode.Create, file))
						await storageFileStream.WriteAsync(bytes, 0, bytes.Length);
				}
				// return a relative Uri (Uri.IsAbsoluteUri = false).
				return new Uri(key, UriKind.Relative);
			}
			catch { return null; }
		}

		/// <summary>
		/// Saves a stream into the ShellContent folder. 
		/// There are numerous cautions with using this folder. Notable caution is that you cannot
		/// set local cached files as the lockscreen image (even if they come from this location).
		/// Also see here: http://blogs.msdn.com/b/silverlightws/archive/2011/04/28/known-issue-cannot-set-shellcontent-file-as-lockscreen-image.aspx
		/// </summary>
		/// <param name="key"></param>
		/// <param name="streamToSave"></param>
		/// <returns></returns>
		public async Task<Uri> SaveSharedShellContentStreamAsync(string key, Stream streamToSave)
		{
			// Files under /Shared/ShellContent are the ones the home screen can read, for example
			// for tile images.
			string path = "/Shared/ShellContent/" + key;

			// a stream can only be read once, so make a copy of its contents and put it in memory
			byte[] bytes = new byte[streamToSave.Length];
			streamToSave.Read(bytes, 0, bytes.Length);
			streamToSave.Position = 0;

			try {
				using(var file = IsolatedStorageFile.GetUserStoreForApplication()) {
					using(var storageFileStream = new IsolatedStorageFileStream(path, FileMode.Create, file))
						await storageFileStream.WriteAsync(bytes, 0, bytes.Length);
				}
				// return an absolute isostore: Uri (Uri.IsAbsoluteUri = true).
				return new Uri("isostore:" + path, UriKind.Absolute);
			}
			catch { return null; }
		}

		/// <summary>
		/// If this key exists in the shell content folder, returns that Uri, else null.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public Uri SharedShellContentUri(string key)
		{
			string path = "/Shared/ShellContent/" + key;

			try
			{
				// Any failure to reach the store is treated as the file being absent.
				using (var file = IsolatedStorageFile.GetUserStoreForApplication())
					if (file.FileExists(path))
						return new Uri("isostore:" + path, UriKind.Absolute);
			}
			catch (Exception)
			{ }
			return null;
		}

		public async Task<BitmapImage> LoadBitmapImageAsync(string uri)
		{
			string hash = await GetHashAsync(uri);

			// The in-memory cache is keyed by the same hash as the file, so one URL has one entry.
			if (bitmapImageCache.ContainsKey(hash))
				return bitmapImageCache[hash];

			BitmapImage bitmapImage = new BitmapImage();

			// try loading the stream
			Stream storageFileStream = await LoadStreamAsync(hash);

			// if we don't have it, dowload it and save it in isolated storage
			if(storageFileStream == null)
			{
				storageFileStream = await DownloadStreamAsync(uri);
				// A failed save returns null and is ignored here, so a downloaded image is still
				// shown, just not kept on disk.
				if(storageFileStream != null)
					await SaveStreamAsync(hash, storageFileStream);
			}
			if(storageFileStream == null)
				return null;

			// decode it with our thread
			bitmapImage.SetSource(storageFileStream);

			// cache it
			try {
				// Two overlapping loads of the same URL can both reach this point; the second Add
				// throws ArgumentException, and the first image stays cached.
				bitmapImageCache.Add(hash, bitmapImage);
			} catch (ArgumentException) { }

			return bitmapImage;
		}

		Task<string> GetHashAsync(string uri)
		{
			return TaskEx.Run<string>(() => {
				byte[] d;
				// Hashes run on pool threads, and the one SHA1 instance is not thread-safe, so one at a time.
				lock(sha1)
					d = sha1.ComputeHash(Encoding.UTF8.GetBytes(uri));
				// SHA1 yields 20 bytes, which BitConverter renders as uppercase hex pairs joined
				// by hyphens: 40 hex digits plus 19 hyphens gives a 59-character name that is safe
				// to use as a file name.
				return BitConverter.ToString(d);
			});
		}

		public void Clear()
		{
			// settings
			var settings = IsolatedStorageSettings.ApplicationSettings;
			// Save runs only when there was something to clear.
			if(settings.Count > 0)
			{
				settings.Clear();
				settings.Save();
			}
			// storage
			using(IsolatedStorageFile oFile = IsolatedStorageFile.GetUserStoreForApplication())
			{
				// Remove deletes the whole store, including files in /Shared/ShellContent and
				// anything not written by this class.
				oFile.Remove(); // removes the entire app data store
			}
		}
	}
}
