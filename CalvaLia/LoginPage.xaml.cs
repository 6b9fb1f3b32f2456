/*
 * Login screen that activates a license against the API and then opens the content list. Each time
 * the page appears, checkNext pushes the list modally if a LicenseID is already in application
 * properties, so a returning user skips this screen. The login handler posts the entered license
 * key, a fixed device type and the device ID as JSON to the auth endpoint. A returned ID is saved
 * to persistent properties before the list is pushed; otherwise LicenseID is set to null, and the
 * server's message is shown as a toast when one came back.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.Toasts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalvaLia
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            var _ = Application.Current.Properties;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // checkNext is async void, so OnAppearing returns without waiting for the navigation.
            checkNext();
        }

        async void checkNext()
        {
            try
            {
                // The indexer throws when LicenseID was never stored; the empty catch turns that
                // case into simply staying on this page.
                if (Application.Current.Properties["LicenseID"] != null)
                {
                    await Navigation.PushModalAsync(new ContentListPage(), true);

                    
                }

            }
            catch
            {
            }        
        }

        //ロード時のログインボタンの処理
        async void Login_Clicked(object sender, EventArgs e)
        {

            // This platform device ID is what the request sends as DeviceID.
            var uuid = CrossDeviceInfo.Current.Id;
            Console.WriteLine("uuid=" + uuid);

            StringContent content;

            // Only the license field is checked; the request built below leaves AccountName unset.
            if (string.IsNullOrEmpty(LicenseID.Text))
            {
                var notificator = DependencyService.Get<IToastNotificator>();
                var options = new NotificationOptions()
                {
                    Title = "Please Input Account ID & License ID",
                    AndroidOptions = new AndroidOptions()
                    {
                        DismissText = "",
                    }
                };
                await notificator.Notify(options);
            }
            else
            {
                //jsonの作成を行う
                string post_json = JsonConvert.SerializeObject(new LicenseRequest
                {
                    LicenseKey = LicenseID.Text,
                    DeviceType = "Android",
                    DeviceID = uuid
                });
                //jsonのコンテンツ化
                content = new StringContent(post_json, Encoding.UTF8, "application/json");

                using (var client = new HttpClient())
                {
                    // ApiUri is joined to "auth" by plain string concatenation, so it must already
                    // end with a path separator.
                    string uri = App.ApiUri + "auth";
                    content.Headers.Add("x-api-key", "YOUR_API_KEY");
                    var message = await client.PostAsync(uri, content);
                    if (message.StatusCode == HttpStatusCode.OK)
                    {
                        var json = await message.Content.ReadAsStringAsync();

                        //接続したAPIサーバからデータを受け取るクラス
                        LicenseResponse body_data = JsonConvert.DeserializeObject<LicenseResponse>(json);

                        Console.WriteLine(body_data.Result.Message);
                        // Result is dereferenced without a check, so the response body must
                        // contain a result object.
                        if (body_data.Result.ID != null)
                        {
                            Application.Current.Properties["LicenseID"] = body_data.Result.ID;

                            // Saving writes the ID to storage, so checkNext finds it on later
                            // launches.
                            await Application.Current.SavePropertiesAsync();

                            //ログイン画面からコンテンツ選択画面に移動
                            await Navigation.PushAsync(new ContentListPage(), true);
                        }
                        else
                        {
                            // The key stays present with a null value, so checkNext's null test
                            // rather than its catch keeps the user on this page.
                            Application.Current.Properties["LicenseID"] = null;
                            var notificator = DependencyService.Get<IToastNotificator>();
                            var options = new NotificationOptions()
                            {
                                Title = body_data.Result.Message,
                                AndroidOptions = new AndroidOptions()
                                {
                                    DismissText = "",
                                }
                            };
                            await notificator.Notify(options);

                        }


                    }
                    else
                    {
                        // A non-OK status clears the ID without showing any message.
                        Application.Current.Properties["LicenseID"] = null;

                    }
                }
            }



        }

    }
}
