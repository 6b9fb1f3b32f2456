// Stand-in for Xamarin.Forms.Platform.Android, which needs Xamarin.Android: the types that CalvaLia.Droid
// calls, and the services that Xamarin.Forms asks of its platform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => SynchronizationContext.Current != ActivityThread.Looper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always gives Unspecified, unlike Xamarin.Forms on Android, which gives Light
        /// or Dark from the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => ActivityThread.Looper.Post(_ => action(), null);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        // Nothing is drawn: sizes and colours are only kept.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        // UriImageSource makes its cache's folder in this store.
        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile();

        // Not asked for by this app.
        public Ticker CreateTicker() => throw new NotImplementedException();

        public string GetHash(string input) => throw new NotImplementedException();

        public string GetMD5Hash(string input) => throw new NotImplementedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotImplementedException();

        public void OpenUriAction(Uri uri) => throw new NotImplementedException();

        /// <summary>
        /// Unlike Xamarin.Forms on Android, where StartTimer runs the callback on the main thread
        /// every interval while it returns true, this stub throws.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotImplementedException();

        public void QuitApplication() => throw new NotImplementedException();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotImplementedException();
    }

    // The app's data folder, as the store of Xamarin.Forms' caches.
    class IsolatedStorageFile : IIsolatedStorageFile
    {
        internal static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        // Not asked for by this app: no image is loaded.
        public Task<bool> GetFileExistsAsync(string path) => throw new NotImplementedException();

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => throw new NotImplementedException();

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => throw new NotImplementedException();

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => throw new NotImplementedException();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Keeps Application.Properties in a file of the app's data folder.
    class PropertyStore : IDeserializer
    {
        static string FileName => IsolatedStorageFile.Full("properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(
            File.Exists(FileName) ? JsonConvert.DeserializeObject<IDictionary<string, object>>(File.ReadAllText(FileName)) : null);

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(FileName, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// Here LoadApplication only makes the app current; Xamarin.Forms on Android also builds
        /// and shows the native views of its MainPage.
        /// </summary>
        protected void LoadApplication(Application application) => Application.SetCurrentApplication(application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>
        /// These arguments carry only NewElement, unlike Xamarin.Forms, whose
        /// ElementChangedEventArgs also carry OldElement.
        /// </summary>
        public ElementChangedEventArgs(TElement newElement) => NewElement = newElement;

        public TElement NewElement { get; }
    }

    public class WebViewRenderer : IRegisterable
    {
        public WebViewRenderer(Context context)
        {
        }

        public WebView Element { get; private set; }

        public global::Android.Webkit.WebView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            Control = Control ?? new global::Android.Webkit.WebView();
            Control.Settings.JavaScriptEnabled = true;
        }

        internal void SetElement(WebView element)
        {
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<WebView>(element));
        }
    }
}
