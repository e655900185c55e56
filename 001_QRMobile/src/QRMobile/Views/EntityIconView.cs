using QRMobile.CustomControls;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The icon of a row's entity type (its Entity), shown beside it in the lists and downloads.</summary>
    public class EntityIconView : ContentView
    {
        public EntityIconView()
        {
            var icon = new FontAwesomeIcon();
            icon.SetBinding(Label.TextProperty, new Binding("Entity", converter: new QRMobile.Helpers.EntityToFontImage()));
            Content = icon;
        }
    }
}
