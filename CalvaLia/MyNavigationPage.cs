/*
 * NavigationPage whose back-button override just returns the base behaviour's result unchanged.
 */
using Xamarin.Forms;

namespace CalvaLia
{
    //戻るボタンを上書き
    public class MyNavigationPage : NavigationPage
    {
        public MyNavigationPage(Page page) : base(page)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
