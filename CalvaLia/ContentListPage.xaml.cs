/*
 * Lists the published contents of the saved licence each time the page appears, and downloads or
 * opens each one from its row's button. A row's buttonName holds which: "Open" when a file named
 * by its fileName already sits in the local application data folder, "Download" otherwise, and a
 * finished download turns it to "Open". A download streams into that folder while the page's
 * progress bar follows it. An opened file shows in a modal CustomWebView page that closes on the
 * "ShowAlertMessage" message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CalvaLia
{
    public partial class ContentListPage : ContentPage
    {
        //ダウンロードしたコンテンツの保存先
        static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public ContentListPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // loadContents is async void, so OnAppearing returns before the list arrives; every
            // appearing re-reads the folder, so a row's button follows the files now on disk.
            loadContents();
        }

        //APIサーバから公開中のコンテンツ一覧を取得する
        async void loadContents()
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("x-api-key", "YOUR_API_KEY");
                // Needs a LicenseID already saved in Application.Current.Properties; its value
                // goes into the query string as it is.
                var json = await client.GetStringAsync(App.ApiUri + "contents?id=" + Application.Current.Properties["LicenseID"]);
                // Rows with isPublished false are dropped here, before any button text is chosen.
                var contents = JsonConvert.DeserializeObject<List<Content>>(json).Where(c => c.isPublished).ToList();
                foreach (var c in contents)
                {
                    // For example, fileName "a.pdf" gives "Open" when Folder/a.pdf exists, and
                    // "Download" when it does not.
                    c.buttonName = File.Exists(Path.Combine(Folder, c.fileName)) ? "Open" : "Download";
                }
                ContentList.ItemsSource = contents;
            }
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            var content = (Content)((Button)sender).BindingContext;
            var path = Path.Combine(Folder, content.fileName);
            // The button's text doubles as the row's state, so anything other than "Open" starts a
            // download.
            if (content.buttonName == "Open")
            {
                var viewer = new ContentPage { Content = new CustomWebView { Uri = "file://" + path } };
                //ページのMyControl.onPopView()でビューアを閉じる
                MessagingCenter.Subscribe<object, string>(viewer, "ShowAlertMessage", (s, message) =>
                {
                    // Any "ShowAlertMessage" message pops this viewer on the main thread;
                    // unsubscribing afterwards drops the handler so it does not stay registered
                    // for the closed viewer.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await viewer.Navigation.PopModalAsync();
                        MessagingCenter.Unsubscribe<object, string>(viewer, "ShowAlertMessage");
                    });
                });
                await Navigation.PushModalAsync(viewer, true);
                return;
            }
            // Progress<T> made here on the UI thread posts each report back to that thread's
            // SynchronizationContext, so the progress bar and the row are updated there.
            var progress = new Progress<DownloadBytesProgress>(p =>
            {
                DownloadProgress.Progress = p.PercentComplete;
                if (p.IsFinished)
                {
                    content.buttonName = "Open";
                }
            });
            // File.Create overwrites any file already at path.
            await Download(content.fileName, path, progress);
        }

        static async Task Download(string fileName, string path, IProgress<DownloadBytesProgress> progress)
        {
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(App.ApiUri + "contents/" + fileName, HttpCompletionOption.ResponseHeadersRead))
            using (var input = await response.Content.ReadAsStreamAsync())
            using (var output = File.Create(path))
            {
                // The total comes from the response's Content-Length header, which each progress
                // report carries.
                var total = (int)response.Content.Headers.ContentLength;
                var buffer = new byte[8192];
                int received = 0, read;
                // For example, a 20000-byte file read in full 8192-byte chunks gives reports of
                // 8192, 16384 and then 20000 of 20000 bytes; ReadAsync may return fewer bytes per
                // call.
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await output.WriteAsync(buffer, 0, read);
                    received += read;
                    // One report follows each chunk, the last one with received equal to total.
                    progress.Report(new DownloadBytesProgress(fileName, received, total));
                }
            }
        }
    }
}
