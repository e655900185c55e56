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

            hAll.Content = factory.GetView(EntityType.All, null, showSubjectFilter: false, showSearch: true);
            hAll.BindingContext = new { Entity = EntityType.All };

            hOM.Content = factory.GetView(EntityType.All, EntityType.OM, showSubjectFilter: false, showSearch: false);
            hOM.BindingContext = new { Entity = EntityType.OM };

            hCL.Content = factory.GetView(EntityType.All, EntityType.CL, showSubjectFilter: false, showSearch: false);
            hCL.BindingContext = new { Entity = EntityType.CL };

            hForum.Content = factory.GetView(EntityType.All, EntityType.Forum, showSubjectFilter: false, showSearch: false);
            hForum.BindingContext = new { Entity = EntityType.Forum };

            hRules.Content = factory.GetView(EntityType.All, EntityType.Rules, showSubjectFilter: false, showSearch: false);
            hRules.BindingContext = new { Entity = EntityType.Rules };
        }
    }
}
