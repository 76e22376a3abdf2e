// Stand-in for Windows.Storage: the app's local folder (a folder under the user's local
// application data) and folder and file look-ups that throw when the folder or file is missing.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Windows.Storage
{
    public class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder
        {
            get
            {
                string path = System.IO.Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    AppDomain.CurrentDomain.FriendlyName);
                Directory.CreateDirectory(path);
                return new StorageFolder(path);
            }
        }
    }

    public class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException(path);
            return Task.FromResult(new StorageFolder(path));
        }

        public Task<StorageFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return Task.FromResult(new StorageFile());
        }
    }

    public class StorageFile
    {
        internal StorageFile()
        {
        }
    }
}
