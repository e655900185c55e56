/*
 * Store page built on the ItemsStorePage base that sets its current article type to
 * ArticleType.Forms and gives its search view model the same single type.
 */
using QRMobile.ViewModels;
using Taltevo.CommonTypes;
using Taltevo.QRClient;
using Taltevo.QRCommand;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
namespace QRMobile.Views
{
    public class FormsStorePage : ItemsStorePage
    {
        public FormsStorePage() : base()
        {
            // This runs after the base constructor finishes, so any CurrentAT value set there is
            // replaced.
            CurrentAT = ArticleType.Forms;
        }

        /// <summary>
        /// The one-element array matches the CurrentAT set in the constructor.
        /// </summary>
        protected override ObvoRio.ViewModels.IContentSearchVM GetVM() => new QRModels.ViewModels.BookSearchVM(new[] { ArticleType.Forms });
    }
}
