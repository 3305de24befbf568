// Stand-in for Microsoft.Xna.Framework.Storage, the Xbox storage device, which MonoGame does not
// have. The device is a real folder: the one that the XNA_STORAGE_ROOT environment variable names,
// else the user's local application data folder. Each container is a folder inside it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private readonly string root;

        private StorageDevice(string root)
        {
            this.root = root;
        }

        // The device over the root folder, or null when that folder cannot be made.
        internal static StorageDevice Select()
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            try
            {
                Directory.CreateDirectory(root);
                return new StorageDevice(root);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public StorageContainer OpenContainer(string name)
        {
            string path = System.IO.Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
