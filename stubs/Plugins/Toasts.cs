// Stand-in for Toasts.Forms.Plugin's shared part: only the members that CalvaLia calls.
// The Android ToastNotification that shows a toast is in stubs/Android.
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public interface IToastNotificator
    {
        Task<NotificationResult> Notify(NotificationOptions options);
    }

    public class NotificationOptions
    {
        public string Title { get; set; }

        public AndroidOptions AndroidOptions { get; set; }
    }

    public class AndroidOptions
    {
        public string DismissText { get; set; }
    }

    public class NotificationResult
    {
    }
}
