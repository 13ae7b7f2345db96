// Stand-in for the Indiefreaks Game Framework (IGF): a storage device whose containers are folders under one root.
using System;
using System.IO;

namespace Indiefreaks.Xna.Storage
{
    public class SharedStorageDevice
    {
        private readonly string _root;

        internal SharedStorageDevice(string root)
        {
            _root = root;
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(Path.Combine(_root, containerName, fileName));
        }

        public void Save(string containerName, string fileName, Action<Stream> write)
        {
            var folder = Path.Combine(_root, containerName);
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, fileName)))
                write(stream);
        }

        public void Load(string containerName, string fileName, Action<Stream> read)
        {
            using (var stream = File.OpenRead(Path.Combine(_root, containerName, fileName)))
                read(stream);
        }
    }
}
