using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace QRMobile
{
public partial class UWPAppShell : Shell
{ 
    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
    private ShellContent homePage;
    
    private void __InitComponentRuntime() {
        Extensions.LoadFromXaml(this, typeof(UWPAppShell));
        homePage = this.FindByName<ShellContent> ("homePage");
    } 
}
}
