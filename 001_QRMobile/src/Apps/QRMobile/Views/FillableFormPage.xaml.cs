/*
 * Code-behind for a page whose constructor only loads its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillableFormPage : ContentPageBase
    {
        public FillableFormPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
