using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The app's logo, at the top of the sign-in, sign-up and hologram forms.</summary>
    public class LogoView : ContentView
    {
        public LogoView()
        {
            Content = new Image { Source = "app_logo.png", Aspect = Aspect.AspectFit, HeightRequest = 75 };
        }
    }
}
