// Stand-in for the Android part of Toasts.Forms.Plugin: a toast shows as a line on the screen.
using System;
using System.Threading.Tasks;
using Android.Content;

namespace Plugin.Toasts
{
    public class ToastNotification : IToastNotificator
    {
        public static void Init(Context context)
        {
        }

        public Task<NotificationResult> Notify(NotificationOptions options)
        {
            Console.WriteLine("toast: " + options.Title);
            return Task.FromResult(new NotificationResult());
        }
    }
}
