// Stand-in for Xamarin.Forms' Android FormsAppCompatActivity: runs the application on the headless screen.
using System.ComponentModel;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's pages as the Android platform would, printing what the user would
    /// see: the page shown after each navigation gets Appearing (the one before it Disappearing),
    /// and alerts, action sheets and toasts are printed and answered through Headless.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly object _Subscriber = new object();
        private Application _Application;
        private Page _Shown;

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(_Subscriber, Page.AlertSignalName, (_, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_Subscriber, Page.ActionSheetSignalName, (_, args) => ShowActionSheet(args));
            MessagingCenter.Subscribe<Application, string>(_Subscriber, "Sri.Xamarin.Toast", (_, message) => Headless.Print("Toast: " + message));
        }

        /// <summary>
        /// Starts the application and, once OnCreate has returned, shows its current page
        /// (creating the current ShellContent's page, as the Shell renderer does).
        /// </summary>
        public void LoadApplication(Application application)
        {
            _Application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.ModalPushed += (_, _) => Headless.Post(UpdateShownPage);
            application.ModalPopped += (_, _) => Headless.Post(UpdateShownPage);
            AttachMainPage();
            application.SendStart();
            Headless.Post(UpdateShownPage);
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                AttachMainPage();
                Headless.Post(UpdateShownPage);
            }
        }

        private void AttachMainPage()
        {
            var page = _Application.MainPage;
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (page is Shell shell)
                shell.Navigated += (_, _) => Headless.Post(UpdateShownPage);
        }

        private void UpdateShownPage()
        {
            var page = ShownPage();
            if (page == null || page == _Shown)
                return;
            _Shown?.SendDisappearing();
            _Shown = page;
            page.IsPlatformEnabled = true;
            Headless.Print("Page: " + page.GetType().Name);
            // Creating a Shell page may already have sent it Appearing and moved on elsewhere.
            if (page == ShownPage())
                page.SendAppearing();
        }

        /// <summary>The top modal page, else the Shell's presented page (created if need be), else the main page.</summary>
        private Page ShownPage()
        {
            var main = _Application.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (page is Shell shell && shell.CurrentItem?.CurrentItem is ShellSection section)
                page = section.Stack.Count > 1 ? section.Stack[^1] : ((IShellContentController)section.CurrentItem)?.GetOrCreateContent();
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        private static void ShowAlert(AlertArguments args)
        {
            Headless.Print($"Alert: {args.Title} | {args.Message} | {Buttons(args.Accept, args.Cancel)}");
            // Asked off the main thread, so a driver may wait before it answers, as a person reads first.
            Task.Run(() => Headless.AlertAnswer?.Invoke(args.Title, args.Message, args.Accept, args.Cancel)).ContinueWith(answer => Headless.Post(() =>
            {
                var accept = args.Accept != null && (answer.Result ?? args.Cancel == null);
                Headless.Print("Answer: " + (accept ? args.Accept : args.Cancel));
                args.SetResult(accept);
            }));
        }

        private static void ShowActionSheet(ActionSheetArguments args)
        {
            var buttons = args.Buttons?.ToArray() ?? Array.Empty<string>();
            Headless.Print($"ActionSheet: {args.Title} | {Buttons(new[] { args.Cancel, args.Destruction }.Concat(buttons).ToArray())}");
            var answer = Headless.ActionSheetAnswer != null ? Headless.ActionSheetAnswer(args.Title, args.Cancel, args.Destruction, buttons) : args.Cancel;
            Headless.Print("Answer: " + answer);
            Headless.Post(() => args.SetResult(answer));
        }

        private static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]"));
    }
}
