// Stands in for the phone (Android) that runs the app: the Xamarin.Forms platform services, the
// device services behind the app's interfaces, a UI thread and a text screen. It creates the
// application, sends it Start, prints the page shown and hands it the commands read from
// standard input: "type NAME TEXT", "tap NAME", "go URL" and "quit".
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GesDocumentXamarin;
using GesDocumentXamarin.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The UI thread: work posted to it runs on the thread that calls RunUntilIdle, which returns
    /// once nothing is queued and no async void handler is pending.
    /// </summary>
    class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int pending;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref pending);

        public override void OperationCompleted() => Interlocked.Decrement(ref pending);

        public void RunUntilIdle()
        {
            while (pending > 0 || queue.Count > 0)
                queue.Take()();
        }
    }

    class Platform : IPlatformServices, ISystemResourcesProvider, ILocalize, IHardwareSecurity, ICloseApplication
    {
        readonly UiThread ui;

        public Platform(UiThread ui) => this.ui = ui;

        public string RuntimePlatform => Device.Android;

        public bool IsInvokeRequired => SynchronizationContext.Current != ui;

        /// <summary>
        /// Always Light here, while Android reports the theme that the device is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Every NamedSize is 14 here, unlike on Android, where each size maps to its own scaled
        /// value.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Throws here, so any Xamarin.Forms animation fails, unlike on Android, which supplies a
        /// ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();

        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Opening a URI throws here, while Android hands the URI on to another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => Close();

        /// <summary>
        /// Throws here, while on Android the callback runs after each interval until it returns
        /// false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        // LANG gives the culture that .NET starts with.
        public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

        public void SetLocale(CultureInfo ci)
        {
            CultureInfo.CurrentCulture = ci;
            CultureInfo.CurrentUICulture = ci;
        }

        public bool IsJailBreaked() => Environment.GetEnvironmentVariable("PHONE_ROOTED") == "1";

        public void Close()
        {
            Console.WriteLine("The app was closed.");
            Environment.Exit(0);
        }
    }

    static class Program
    {
        static void Main()
        {
            var ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(ui);
            var platform = new Platform(ui);
            Device.PlatformServices = platform;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            DependencyService.RegisterSingleton<ILocalize>(platform);
            DependencyService.RegisterSingleton<IHardwareSecurity>(platform);
            DependencyService.RegisterSingleton<ICloseApplication>(platform);

            var app = new GesDocumentXamarin.Application();
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(app.MainPage))
                    return;
                // A new main page drops the modal pages, as the platform does.
                while (app.MainPage.Navigation.ModalStack.Count > 0)
                    app.MainPage.Navigation.PopModalAsync(false);
                // Its web view loads each source that is set and reports it loaded.
                foreach (var webView in ((IElementController)app.MainPage).Descendants().OfType<WebView>())
                {
                    webView.PropertyChanged += (s, p) =>
                    {
                        if (p.PropertyName == nameof(webView.Source))
                            Loaded(webView);
                    };
                    if (webView.Source != null)
                        Loaded(webView);
                }
            };
            app.SendStart();
            Show(app, ui);

            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;
                var words = line.Split(' ', 3);
                var page = Shown(app);
                var view = page.FindByName(words[1]);
                if (words[0] == "type")
                    ((Entry)view).Text = words.Length > 2 ? words[2] : string.Empty;
                else if (words[0] == "tap" && view is Button button)
                    ((IButtonController)button).SendClicked();
                else if (words[0] == "tap")
                    foreach (var tap in ((View)view).GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.Command.Execute(tap.CommandParameter);
                else if (words[0] == "go")
                    Go(((IElementController)page).Descendants().OfType<WebView>().First(), words[1]);
                Show(app, ui);
            }
            app.SendSleep();
        }

        static void Go(WebView webView, string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)webView).SendNavigating(args);
            if (!args.Cancel)
                webView.Source = url;
        }

        static void Loaded(WebView webView)
        {
            var url = ((UrlWebViewSource)webView.Source).Url;
            // Navigated reports success for every URL with nothing fetched, unlike a real web
            // view, which loads the page and can report a failure.
            SynchronizationContext.Current.Post(_ => ((IWebViewController)webView).SendNavigated(
                new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, url, WebNavigationResult.Success)), null);
        }

        static Page Shown(GesDocumentXamarin.Application app)
        {
            var page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        static void Show(GesDocumentXamarin.Application app, UiThread ui)
        {
            ui.RunUntilIdle();
            var page = Shown(app);
            Console.WriteLine($"[{page.GetType().Name}]");
            Print(page);
            Console.WriteLine();
        }

        static void Print(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                if (child.StyleId != null)
                {
                    var text = (child as Label)?.Text ?? (child as Button)?.Text ?? (child as Entry)?.Text
                        ?? ((child as WebView)?.Source as UrlWebViewSource)?.Url;
                    Console.WriteLine(text == null ? $"  {child.StyleId}" : $"  {child.StyleId}: {text}");
                }
                Print(child);
            }
        }
    }
}
