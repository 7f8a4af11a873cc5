// Stand-in for the Android system starting the app: creates the MainLauncher activity and calls its OnCreate.
using System.Reflection;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public static class Launcher
    {
        /// <summary>
        /// Finds the activity marked MainLauncher, creates it on the main thread and runs
        /// OnCreate(null), as Android does when the app is opened. Returns once OnCreate has
        /// returned; the first page shows just after.
        /// </summary>
        public static Activity Start()
        {
            var type = FindMainLauncher() ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] class found.");
            return Headless.RunOnMainThread(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Create(null);
                return activity;
            }).GetAwaiter().GetResult();
        }

        /// <summary>Start, then keep the process running until its input ends.</summary>
        public static void Run()
        {
            Start();
            while (Console.ReadLine() != null)
            {
            }
        }

        /// <summary>Looks in the loaded assemblies, then in those beside the program (the app's package).</summary>
        private static Type FindMainLauncher()
        {
            var beside = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(TryLoad);
            return AppDomain.CurrentDomain.GetAssemblies().Concat(beside)
                .Where(a => a != null && a.GetReferencedAssemblies().Any(n => n.Name == "Mono.Android"))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        private static Assembly TryLoad(string file)
        {
            try { return Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch { return null; }
        }
    }
}
