// Stand-in for the Indiefreaks Game Framework (IGF): the game's save storage.
using System;
using System.IO;

namespace Indiefreaks.Xna.Storage
{
    public class StorageManager
    {
        /// <summary>
        /// The root is PASTROLLER_SAVE_DIR if set, else the local application data folder of the application.
        /// </summary>
        internal StorageManager(string applicationName)
        {
            var root = Environment.GetEnvironmentVariable("PASTROLLER_SAVE_DIR");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationName);
            SharedDevice = new SharedStorageDevice(root);
        }

        public SharedStorageDevice SharedDevice { get; private set; }
    }
}
