// Stand-in for the Android system opening the app: starts the MainLauncher activity and runs until input ends.
using System;

namespace AndroidLauncher
{
    public static class Program
    {
        public static void Main()
        {
            // Loads SafetyScan.Droid, where the MainLauncher activity lives.
            GC.KeepAlive(typeof(SafetyScan.Droid.MainActivity));
            Android.App.Launcher.Run();
        }
    }
}
