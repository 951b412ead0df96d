// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// MainThread runs work on the device's UI thread through DeviceState.MainThreadContext.
using System;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread =>
            SynchronizationContext.Current != null
            && SynchronizationContext.Current == DeviceState.MainThreadContext;

        public static void BeginInvokeOnMainThread(Action action)
        {
            SynchronizationContext context = DeviceState.MainThreadContext;
            if (IsMainThread || context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }
    }
}
