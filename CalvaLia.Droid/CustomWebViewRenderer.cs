/*
 * Renders a custom Forms web view on Android: when an element attaches, it loads that element's
 * Uri into the native WebView and exposes a handler object to page scripts under the name
 * "MyControl". When a script calls onPopView, the handler broadcasts an alert message through
 * MessagingCenter, then runs the page's onResult function.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Android.Webkit;
using Xamarin.Forms;
using Android.Content;
using CalvaLia;
using CalvaLia.Droid;
using Android.Runtime;
using Java.Interop;
using System.Threading.Tasks;

[assembly: ExportRenderer(typeof(CustomWebView),typeof(CustomWebViewRenderer))]
namespace CalvaLia.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if(e.NewElement != null)
            {
                var customWebView = Element as CustomWebView;
                // Set before LoadUrl so the first page already loads with universal file-URL
                // access turned off.
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.LoadUrl(customWebView.Uri);
                Control.AddJavascriptInterface(new JavaScriptHandler(Control), "MyControl");
            }

        }
    }

   
    internal class JavaScriptHandler : Java.Lang.Object
    {
        readonly Android.Webkit.WebView _webView;
        public JavaScriptHandler(Android.Webkit.WebView webView)
        {
            _webView = webView;
        }

        [Export]
        [JavascriptInterface]
        public async void onPopView()
        {
            // The delay makes everything below run as a continuation, after control has returned
            // to the calling script.
            await Task.Delay(1);
            MessagingCenter.Send<object, string>(this, "ShowAlertMessage", "StackOverFlow Rocks");
            // Post queues the script call onto the WebView's UI thread, since the continuation
            // after the delay may run on another thread.
            _webView.Post(() =>
            {
                _webView.LoadUrl("javascript:onResult('OK');");
            });
        }
    }
      
   
}
