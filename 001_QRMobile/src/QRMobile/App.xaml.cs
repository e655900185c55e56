using Xamarin.Forms;

namespace QRMobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // Loads the App.xaml markup; its resources exist only after this call.
            this.InitializeComponent();
        }
    }
}
