// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// MediaPicker and FilePicker return DeviceState.PickedFile (null = the user cancels).
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Capturing a photo opens no camera here: it and both pick calls return the same
    /// DeviceState.PickedFile and ignore their options.
    /// </summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Pick();

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Pick();

        internal static Task<FileResult> Pick()
        {
            string path = DeviceState.PickedFile;
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null) => MediaPicker.Pick();
    }
}
