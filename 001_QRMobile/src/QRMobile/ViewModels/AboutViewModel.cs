namespace QRMobile.ViewModels
{
    /// <summary>The About page's binding context (AboutPage.xaml); the page binds none of its members.</summary>
    public class AboutViewModel : BaseViewModelX
    {
    }
}
