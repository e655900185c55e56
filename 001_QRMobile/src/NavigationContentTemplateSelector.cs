/*
 * Picks TemplateAlternative for a navigation item whose Text is non-empty, and Template otherwise,
 * including for a null item. The direct cast requires every non-null item to be a
 * NavigationItemModel.
 */
using QRModels.ViewModels;
using Xamarin.Forms;

namespace ObvoRio.Helpers
{
    public class NavigationContentTemplateSelector : DataTemplateSelector
    {

        public DataTemplate Template { get; set; }

        public DataTemplate TemplateAlternative { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (item != null && !string.IsNullOrEmpty(((NavigationItemModel)item).Text))  ? TemplateAlternative : Template;
        }
    }
}
