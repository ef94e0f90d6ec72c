// Stands in for PCLStorage: FileSystem.Current.LocalStorage, the app's data folder (the device sets its Path).
namespace PCLStorage
{
    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public Folder LocalStorage { get; } = new Folder();
    }

    public class Folder
    {
        public string Path { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quavitia");
    }
}
