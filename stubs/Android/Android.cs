// Stand-in for Xamarin.Android (Mono.Android), which cannot be had here: the Android and Java types that
// CalvaLia.Droid calls, with the members that it calls. Screen.cs holds Android's start and the screen.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
    }
}

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The ids of Resource.designer.cs are all this app's own: no library's ids are to be updated.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }

        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public class WebView
    {
        public WebSettings Settings { get; } = new WebSettings();

        // The address of the page shown.
        public string Url { get; private set; }

        // What AddJavascriptInterface added, by the name that the page's script calls it.
        public Dictionary<string, Java.Lang.Object> Interfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        public void LoadUrl(string url)
        {
            const string script = "javascript:";
            if (url.StartsWith(script))
            {
                Console.WriteLine("js " + url.Substring(script.Length));
            }
            else
            {
                Url = url;
            }
        }

        public void AddJavascriptInterface(Java.Lang.Object handler, string name) => Interfaces[name] = handler;

        public void Post(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }
}
