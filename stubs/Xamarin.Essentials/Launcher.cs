// Stand-in for Xamarin.Essentials' Launcher and Email: what they would open is written to the console.
namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            // This only writes the URI to the console. Xamarin.Essentials would open it with the
            // system's handler.
            Console.WriteLine("Open: " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.OriginalString);
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"Email: to {string.Join(", ", message.To ?? new List<string>())} subject {message.Subject}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
