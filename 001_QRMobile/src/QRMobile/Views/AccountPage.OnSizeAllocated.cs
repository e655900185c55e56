using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRMobile.ViewModels;

namespace QRMobile.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPageBase
    {

        protected override void OnSizeAllocated(double width, double height)
        {
            // This runs on every size allocation, so it replaces any binding context set earlier,
            // including after an account refresh.
            this.BindingContext = QRControl.QRViewModel;

            double buttonWidth = App.CurrentForm.Width / 2.5;

            base.OnSizeAllocated(width, height);
        }

    }

}
