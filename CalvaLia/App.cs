using System;
using Xamarin.Forms;

namespace CalvaLia
{
    public class App : Application
    {
        // The API server's v1 base address; CALVALIA_API_URI points it at another server.
        public static string ApiUri => Environment.GetEnvironmentVariable("CALVALIA_API_URI") ?? "https://auth.example/v1/";

        public App()
        {
            MainPage = new MyNavigationPage(new LoginPage());
        }
    }
}
