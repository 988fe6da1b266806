// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the app's settings,
// kept in memory for the life of the process.
using System.Collections.Generic;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        public bool Contains(string key)
        {
            return ContainsKey(key);
        }

        // The phone writes the settings to its store here; this stand-in keeps them in memory.
        public void Save()
        {
        }
    }
}
