/*
 * Fills five elements declared in the page's XAML with views from one EntityViewFactory. Each
 * element also gets an anonymous binding context that exposes an Entity value. Every view passes
 * EntityType.Any as its first argument and differs by the second one; only the first view turns
 * search on.
 */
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
            // Must run first, because it creates hAll, hOM and the other elements that the lines
            // below assign to.
            InitializeComponent();

            EntityViewFactory factory = new EntityViewFactory();

            // Passes null as the second type, so it has no narrower type than the others; it is
            // the only view built with showSearch true.
            hAll.Content = factory.GetView(EntityType.Any, null, showSubjectFilter: false, showSearch: true);
            hAll.BindingContext = new { Entity = EntityType.Any };

            // From here on, each view narrows by a specific second type, and its binding context
            // Entity matches that type.
            hOM.Content = factory.GetView(EntityType.Any, EntityType.OM, showSubjectFilter: false, showSearch: false);
            hOM.BindingContext = new { Entity = EntityType.OM };

            hCL.Content = factory.GetView(EntityType.Any, EntityType.CaseLaw, showSubjectFilter: false, showSearch: false);
            hCL.BindingContext = new { Entity = EntityType.CaseLaw };

            hForum.Content = factory.GetView(EntityType.Any, EntityType.ReadersForum, showSubjectFilter: false, showSearch: false);
            hForum.BindingContext = new { Entity = EntityType.ReadersForum };

            hRules.Content = factory.GetView(EntityType.Any, EntityType.Rule, showSubjectFilter: false, showSearch: false);
            hRules.BindingContext = new { Entity = EntityType.Rule };
        }
    }
}
