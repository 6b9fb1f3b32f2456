// Stand-in for the Android device: Android's start (ActivityThread.Main), the main thread's looper, and the
// screen, which is the console. README.md lists what the screen prints and the commands that it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public static class ActivityThread
    {
        static Activity activity;
        static Page shown;

        internal static Looper Looper { get; private set; }

        // The renderers made for the views shown, as Xamarin.Forms.Platform.Android makes them.
        public static Dictionary<VisualElement, WebViewRenderer> Renderers { get; private set; }

        // Creates the activity marked MainLauncher, then runs the commands of standard input until its end.
        public static void Main(string[] args)
        {
            SynchronizationContext.SetSynchronizationContext(Looper = new Looper());
            Renderers = new Dictionary<VisualElement, WebViewRenderer>();
            shown = null;
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            var launcher = typeof(ActivityThread).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            activity = (Activity)Activator.CreateInstance(launcher);
            activity.Create();
            Show();
            // Android's main thread never leaves its message loop; this one ends when standard
            // input ends, and prints the screen again after each command.
            for (string line; (line = Console.ReadLine()) != null; Show())
            {
                Run(line.Split(' ', 2));
            }
        }

        static void Run(string[] command)
        {
            var page = Top();
            switch (command[0])
            {
                case "type":
                    Views(page).OfType<Entry>().First().Text = command[1];
                    break;
                case "tap":
                    var tap = Regex.Match(command[1], @"^(.*?)(?: (\d+))?$");
                    Element row = tap.Groups[2].Success ? Rows(Views(page).OfType<ListView>().First())[int.Parse(tap.Groups[2].Value) - 1] : page;
                    ((IButtonController)Views(row).OfType<Button>().First(b => b.Text == tap.Groups[1].Value)).SendClicked();
                    break;
                case "back":
                    var modal = Application.Current.NavigationProxy.ModalStack.LastOrDefault();
                    if (modal == null)
                    {
                        Application.Current.MainPage.SendBackButtonPressed();
                    }
                    else if (!modal.SendBackButtonPressed())
                    {
                        modal.Navigation.PopModalAsync();
                    }
                    break;
                case "js":
                    var call = command[1].Split('.');
                    var handler = Renderers[Views(page).OfType<WebView>().First()].Control.Interfaces[call[0]];
                    var method = handler.GetType().GetMethod(call[1]);
                    if (method.IsDefined(typeof(ExportAttribute)))
                    {
                        method.Invoke(handler, null);
                    }
                    break;
            }
        }

        // Once the app's work has settled, gives the page on top its renderers and OnAppearing, then prints it.
        static void Show()
        {
            for (Looper.RunUntilIdle(); Top() != shown; Looper.RunUntilIdle())
            {
                shown?.SendDisappearing();
                shown = Top();
                foreach (var view in Views(shown).OfType<WebView>().Where(v => !Renderers.ContainsKey(v)))
                {
                    // Renderers are made here only for WebViews, once each, when their page first
                    // comes on top; Xamarin.Forms on Android renders every view of a page.
                    var renderer = Registrar.Registered.GetHandlerForObject<WebViewRenderer>(view, activity);
                    if (renderer != null)
                    {
                        Renderers[view] = renderer;
                        renderer.SetElement(view);
                    }
                }
                shown.SendAppearing();
            }
            Console.WriteLine("== " + shown.GetType().Name);
            foreach (var line in Lines(shown))
            {
                Console.WriteLine(line);
            }
        }

        static Page Top()
        {
            var page = Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            while (page is IPageContainer<Page> container)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        static IEnumerable<string> Lines(Element view)
        {
            switch (view)
            {
                case Label label: return new[] { label.Text };
                case Entry entry: return new[] { $"[{entry.Placeholder}: {entry.Text}]" };
                case Button button: return new[] { $"({button.Text})" };
                case Image image: return new[] { "image " + (image.Source as UriImageSource)?.Uri };
                case ProgressBar bar: return new[] { $"progress {bar.Progress * 100:0}%" };
                case WebView web: return new[] { "web " + Renderers.GetValueOrDefault(web)?.Control.Url };
                case ListView list: return Rows(list).Select((row, i) => $"{i + 1}. " + string.Join("  ", Lines(row)));
                default: return Children(view).SelectMany(Lines);
            }
        }

        static List<View> Rows(ListView list) => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<ViewCell>().Select(cell => cell.View).ToList();

        static IEnumerable<Element> Children(Element view) => view is ListView list ? Rows(list) : ((IElementController)view).LogicalChildren;

        static IEnumerable<Element> Views(Element view) => new[] { view }.Concat(Children(view).SelectMany(Views));
    }

    // The main thread's looper: runs what is posted to it, and tells when the app's work has settled.
    class Looper : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        int operations;

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (queue)
            {
                queue.Enqueue(() => callback(state));
                Monitor.Pulse(queue);
            }
        }

        // An async void method of the app starts and ends with these.
        public override void OperationStarted()
        {
            lock (queue)
            {
                operations++;
            }
        }

        public override void OperationCompleted()
        {
            lock (queue)
            {
                operations--;
                Monitor.Pulse(queue);
            }
        }

        // Runs what is posted until nothing is queued and no async void method is still running.
        public void RunUntilIdle()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (operations == 0)
                        {
                            return;
                        }
                        // Unlike Android's Looper, which waits for messages forever, this wait
                        // ends as soon as the queue is empty and no async void method is running;
                        // each Post or OperationCompleted pulse wakes it to check again.
                        Monitor.Wait(queue);
                    }
                    next = queue.Dequeue();
                }
                next();
            }
        }
    }
}
