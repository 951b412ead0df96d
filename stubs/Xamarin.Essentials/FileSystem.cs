// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// FileSystem, Share, DeviceInfo and DevicePlatform: folders under DeviceState.Storage, shares are recorded.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each read of CacheDirectory or AppDataDirectory creates its folder if it is missing; Share
    /// opens no share sheet and ignores Title, and DeviceInfo reports Android 14.0 whatever machine
    /// it runs on.
    /// </summary>
    public static class FileSystem
    {
        public static string CacheDirectory => Folder("cache");

        public static string AppDataDirectory => Folder("files");

        private static string Folder(string name)
        {
            string path = Path.Combine(DeviceState.Storage, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest()
        {
        }

        public ShareFile File { get; set; }

        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            lock (DeviceState.SharedFiles)
            {
                DeviceState.SharedFiles.Add(request.File.FullPath);
            }
            return Task.CompletedTask;
        }
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static Version Version => new Version(14, 0);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();

        public override string ToString() => name ?? string.Empty;
    }
}
