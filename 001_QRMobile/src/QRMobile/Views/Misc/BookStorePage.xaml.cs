/*
 * Book store page: it reuses the ItemsStorePage base and supplies a book search view model through
 * the GetVM override.
 */
using Taltevo.CommonTypes;
using Taltevo.QRClient;
using Taltevo.QRCommand;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace QRMobile.Views
{
    public class BookStorePage : ItemsStorePage
    {
        public BookStorePage() : base()
        {
        }

        /// <summary>
        /// Creates the view model with no article-type argument, unlike FormsStorePage, which
        /// passes ArticleType.Forms.
        /// </summary>
        protected override ObvoRio.ViewModels.IContentSearchVM GetVM() => new QRModels.ViewModels.BookSearchVM();
    }
}
