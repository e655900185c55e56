using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.DataGrid.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xg = Xamarin.Forms.Grid;
using Xs = Xamarin.Forms.StackLayout;
using Xsw = Xamarin.Forms.Switch;
using QRMobile.Infrastructure;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntityListView2 : ContentView, IEntityListDelegates
    {
    }
}
