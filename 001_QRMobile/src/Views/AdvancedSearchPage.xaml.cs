using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OMTypes;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedSearchPage : ContentPageBase
    {
        public AdvancedSearchPage()
        {
            InitializeComponent();

            EntityViewFactory factory = new EntityViewFactory();

            hAll.Content = factory.GetView(EntityType.All, null, showClearButton: false, showLabels: true);
            hAll.BindingContext = new { Entity = EntityType.All };

            hOM.Content = factory.GetView(EntityType.All, EntityType.OM, showClearButton: false, showLabels: false);
            hOM.BindingContext = new { Entity = EntityType.OM };

            hCL.Content = factory.GetView(EntityType.All, EntityType.CL, showClearButton: false, showLabels: false);
            hCL.BindingContext = new { Entity = EntityType.CL };

            hForum.Content = factory.GetView(EntityType.All, EntityType.Forum, showClearButton: false, showLabels: false);
            hForum.BindingContext = new { Entity = EntityType.Forum };

            hRules.Content = factory.GetView(EntityType.All, EntityType.Rules, showClearButton: false, showLabels: false);
            hRules.BindingContext = new { Entity = EntityType.Rules };
        }
    }
}
