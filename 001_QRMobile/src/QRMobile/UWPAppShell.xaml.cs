/*
 * Registers page routes, subscribes to global init and authentication events, and gates
 * navigation. Once initialization is done, OnNavigating sends unauthenticated users who target a
 * route without a public keyword to the login prompt, then reapplies the theme if it was flagged
 * as changed. The back button pops the navigation stack, or at the root returns to //home unless
 * the home page is showing. Flyout handlers open the account page or prompt login, and run
 * sign-out.
 */
using QRMobile.Infrastructure;
using QRMobile.Views;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile
{
    public partial class UWPAppShell : Xamarin.Forms.Shell
    {
        public UWPAppShell()
        {
            InitializeComponent();
            // Routes are registered in the constructor, before any navigation, so GoToAsync with
            // "login", "content" or "list" can resolve.
            RegisterRoutes();

            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
            GlobalEventManager.Instance.OnAuthenticated += Instance_OnAuthenticated;
            BindingContext = QR.Instance;

        }

        private void Instance_OnAuthenticated(CalroVex.Models.AppSessionInfoModel obj)
        {
            var p = PushNotificationManager.Instance;
        }

        private void Instance_OnInitCompleted(int stage)
        {
           
        }

        public static ContentPage CurrentPage { get; set; }
        
        protected override async void OnNavigating(ShellNavigatingEventArgs args)
        {
            // Until initialization finishes, neither the login guard nor the theme refresh runs,
            // so every navigation passes.
            if (!QR.Instance.IsInitialized) return;

            // Matching is a substring test on the lowercased location, so "//home/list" passes
            // because it contains "home", and the "login" route passes by its own name.
            if (!SessionManager.Instance.IsAuthenticated && !args.Target.Location.ToString().ToLower().Contains("home")
                && !args.Target.Location.ToString().ToLower().Contains("login") && !args.Target.Location.ToString().ToLower().Contains("terms")
                && !args.Target.Location.ToString().ToLower().Contains("about") && !args.Target.Location.ToString().ToLower().Contains("report")
                && !args.Target.Location.ToString().ToLower().Contains("faq") && !args.Target.Location.ToString().ToLower().Contains("contact")
                && !args.Target.Location.ToString().ToLower().Contains("contact") && !args.Target.Location.ToString().ToLower().Contains("newuserpage")
                && !args.Target.Location.ToString().ToLower().Contains("forgotpassword")
                )
            {
                // Cancelling before the prompt keeps the blocked page from loading.
                args.Cancel();
                QR.Instance.Plugins.PromptLogin.Execute(null);
            }

            // The flag is cleared first, so the theme is reapplied once per change, on the next
            // navigation.
            if (Styles.ThemeManager.IsThemeChanged)
            {
                Styles.ThemeManager.IsThemeChanged = false;
                Styles.ThemeManager.ChangeTheme(Styles.ThemeManager.CurrentTheme(), false, false);
            }
        }

        private void RegisterRoutes()
        {
            Routing.RegisterRoute("login", typeof(LoginPage));
            Routing.RegisterRoute("content", typeof(EntityContent));
            Routing.RegisterRoute("list", typeof(EntityListPage));
        }

        protected override bool OnBackButtonPressed()
        {
            // A count of 1 means only the root page is on the stack.
            if (Shell.Current.Navigation.NavigationStack.Count == 1)
            {
                var navStack = Shell.Current.Navigation.NavigationStack;

                var current = navStack[0];

                // Returning false leaves the press to the platform's default handling when the
                // home page is current.
                if (AppShell.CurrentPage is HomePage)
                {
                    return false;
                }
                else
                {
                    // Navigation is queued on the main thread and true is returned at once to mark
                    // the press handled.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Shell.Current.GoToAsync("//home");
                    });

                    return true;
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Shell.Current.Navigation.PopAsync();
                });

                return true;
            }
        }

        async void btnAccount_Clicked(object sender, System.EventArgs e)
        {
            if (ObvoRio.Infrastructure.SessionManager.Instance.IsAuthenticated)
            {
                await Shell.Current.Navigation.PushAsync(new AccountPage(), true);
            }
            else
            {
                QR.Instance.Plugins.PromptLogin.Execute(null);
            }

            // The flyout closes in both branches, after the push completes or after the login
            // prompt.
            Shell.Current.FlyoutIsPresented = false;
        }

        void OnLogoutClicked(object sender, System.EventArgs args)
        {
            QR.Instance.SignoutCommand.Execute(null);
        }
    }
}
