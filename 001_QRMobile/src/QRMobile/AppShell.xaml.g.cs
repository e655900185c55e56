using Newtonsoft.Json;
using QRModels.Entities;
using QRMobile.Helpers;
using QRMobile.Services;
using QRMobile.ViewModels;
using QRMobile.Views;
using QRUtilities;
using Serilog;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile {
    public partial class AppShell : Xamarin.Forms.Shell {

        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::QRMobile.AppShell));
            page = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Shell>((global::Xamarin.Forms.Element)this, "page");
            homePage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "homePage");
            books = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "books");
            forms = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "forms");
            orders = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "orders");
            omList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "omList");
            clList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "clList");
            rfList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "rfList");
            anList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "anList");
            rulesList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "rulesList");
            actList = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "actList");
            mcq = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "mcq");
            bookmarks = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "bookmarks");
            cghs = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "cghs");
            hbook = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "hbook");
            snews = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "snews");
            compilations = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "compilations");
            dBook = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "dBook");
            queires = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "queires");
            fillform = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "fillform");
            validateHB = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "validateHB");
            settings = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "settings");
            subscription = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ShellContent>((global::Xamarin.Forms.Element)this, "subscription");
        }
    }
}
