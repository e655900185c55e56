using HydraLib;
using QRMobile.Controllers;
using QRMobile.Infrastructure;
using QRMobile.ViewModels;
using Serilog;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
    }
}
