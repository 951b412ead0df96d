// Stand-in for the Android types the app's head uses (Mono.Android), written from the head's calls. The
// stand-in device (Aparelho) plays the phone: it creates the launcher activity and runs its lifecycle.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>Runs the lifecycle calls Android makes when it launches the activity.</summary>
        internal void Lancar(Android.OS.Bundle estado)
        {
            OnCreate(estado);
            OnStart();
        }
    }
}

namespace Android.OS
{
    /// <summary>Saved instance state; a fresh launch has none.</summary>
    public sealed class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Copies the ids of referenced libraries' resources into the app's Resource class; the
        /// app references no library with resources, so there is nothing to copy.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
