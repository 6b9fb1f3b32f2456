using System.ComponentModel;
using Xamarin.Forms;

namespace CalvaLia
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // Builds the controls declared in MainPage.xaml; code touching them must come after.
            InitializeComponent();
        }
    }
}
