/*
 * Four list pages differ only in the flags, optional code array and title they give a CBViewModel.
 * Each constructor stores that model in VM and sets it as BindingContext, so the shared base
 * page's bindings read from it.
 */
using QRMobile.Services;
using QRModels;
using QRModels.ViewModels;
using Xamarin.CommunityToolkit.Extensions;

namespace QRMobile.Views
{
    public class MellelixSNPage : CloudbooksListPage
    {
        public MellelixSNPage() : base(true)
        {
            bool israte = false;
            // The first view model flag repeats the true passed to the base constructor, and this
            // is the only page that sets it.
            VM = new CloudbooksListPage.CBViewModel(true, israte) { Title="Mellelix SwamysnewS"};
            this.BindingContext = VM;
        }
    }

    public class MellelixCBPage : CloudbooksListPage
    {
        public MellelixCBPage() : base(false)
        {
            var cbaccess = SubscriptionManager.Instance.CloudbooksAccess;
            bool israte = false;
            VM = new CloudbooksListPage.CBViewModel(false, israte) { Title = "Mellelix Cloudbooks" };
            this.BindingContext = VM;
        }
    }
    
    public class MellelixHBPage : CloudbooksListPage
    {
        public MellelixHBPage() : base(false)
        {
            var hbaccess = SubscriptionManager.Instance.CloudbooksAccess?.InPlanAccess;
            // Only this page passes a code array, here with the single entry "EG16".
            VM = new CloudbooksListPage.CBViewModel(false, false, new string[] { "EG16" })
            { Title = "Brivetro's Handbook" };
            this.BindingContext = VM;
        }
    }

    public class MellelixCBDownloadedPage : CloudbooksListPage
    {
        public MellelixCBDownloadedPage() : base(false)
        {
            // The second flag is true only on this page; the others pass false.
            VM = new CBViewModel(false, true) { Title="Accessible Cloudbooks"};
            this.BindingContext = VM;
        }
    }

}
