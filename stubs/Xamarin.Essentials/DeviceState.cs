// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// Holds the stand-in phone's state, set by the device launcher or a test and read back by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class DeviceState
    {
        // Root folder of the phone's storage.
        public static string Storage = Path.Combine(Path.GetTempPath(), "torvorix-device");

        public static bool GpsOn = true;

        // Null = no position known yet.
        public static Location Position;

        public static PermissionStatus LocationPermission = PermissionStatus.Granted;

        // Every URI opened through Browser or Launcher, in order.
        public static List<string> OpenedUris = new List<string>();

        // Full paths of files shared through Share.
        public static List<string> SharedFiles = new List<string>();

        // File the user picks in the next picker call; null = the user cancels. Not cleared after a pick.
        public static string PickedFile;

        // The UI thread's context, set by the device.
        public static SynchronizationContext MainThreadContext;

        // Raised after a URI is recorded.
        public static event Action<string> UriOpened;

        internal static void RecordUri(string uri)
        {
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }
            UriOpened?.Invoke(uri);
        }
    }
}
